/*
 * Holds the app's process-wide configuration in mutable static fields that start with built-in
 * defaults. Preset methods overwrite some of these fields to select an OEM variant. Nothing in
 * this class locks, and there is no per-instance copy, so every reader sees the last assignment.
 * Each preset writes only the fields it names, so a later call overrides an earlier one on those
 * fields only. ProductName and RemotePCProductName have no initializer and stay null until
 * DefaultInit or one of the full presets runs.
 */
using System;

namespace AirGetConfigure
{
	public enum OEMType
	{
		FJ,
		CYSALIN,
		HP,
		OWn,
		FJMobile,
		eAirGet,
	}

	public class ConfigureDef
	{
		//Support Semantic Resolution Plus
		public static bool bSResolutionPlus = false;
		public static bool bMpeg2Support = true; 
		public static bool bWNSEnable = false;
		public static bool CanChangeSemanticView = true;
		public static bool CustomSemanticView = false;  
		public static bool beHGSupport = true;  
		public static bool IsAggregatesSupport = false;  
		public static bool SupportDlna = false;  
		public static bool SupportPairing = true;  
		public static bool bDisableMp3 = false; 
		public static bool SupportDB = false; 
		public static bool SuooprtTV = false; 
		public static bool bTransferHistorySaved = true;
		public static bool bHomePageSupport = true;
		public static bool SupportResolutionPlus = false;
		public static bool bMusicOnly = false;
		public static bool bSkydriveSupport = false;
		/// <summary>
		/// Default is 1. ModifyDefaultDeviceCnt picks 2 when premier and 1 otherwise, but the
		/// public setter takes any int with no range check.
		/// </summary>
		private static int _defaultDeviceCnt = 1;
		public static int DefaultDeviceCnt { get { return _defaultDeviceCnt; } set { _defaultDeviceCnt = value; } }
        public static void ModifyDefaultDeviceCnt(bool bPremier)
        {
            if (bPremier)
            {
				_defaultDeviceCnt = 2;
            }
            else
            {
                _defaultDeviceCnt = 1;
            }
        }
		public static string defaultIcon = "../Images/default/hub_tiles_local_default.png";
		/// <summary>
		/// Fixed value that no preset changes, unlike ProductName.
		/// </summary>
		public static string OldProductName { get { return "pConnect"; } }
		public static string ProductName {set; get;}

		public static string RemotePCProductName {set; get;}

		public static string privacyURL = "http://www.vendor-jp.example/soft/oem/truelink-plus-phone/privacy-policy/ja-jp/";

		public static string helpURL = "http://www.vendor.example/intouch/truelink-plus-phone/oem/V1-Manual/index.html";
		/// <summary>
		/// Always 1, whatever DefaultDeviceCnt holds.
		/// </summary>
		public static int MaxBundledevCount { get { return 1;} }
		public static bool bPeformanceTesting = false;
		public static bool bWifiDirectEnabled = false;
		public static bool bMiriCastEnabled = true;

		/// <summary>
		/// Stays OWn until a preset assigns it. HPConfigureInit, FJSConfigureInit and
		/// CYSALINConfigureInit change little besides this field.
		/// </summary>
		public static OEMType AGOEMType = OEMType.OWn;
		public static string playtoreceiver = "(Gallaria360 Receiver)";
		public static string dmr = "(Gallaria360 DMR)";
		public static string Version = "2.03.0000";

		/// <summary>
		/// Sets only the names and receiver labels. It leaves AGOEMType and every feature switch as
		/// they are, so the variant comes from the field defaults or a separate preset.
		/// </summary>
		public static void DefaultInit()
		{
			ProductName = "My Cloud モバイルアクセス";
			RemotePCProductName = "My Cloud モバイルアクセス設定Utility";
			// These two lines repeat the field initializers, so they restore the labels after a
			// full preset has replaced them.
			playtoreceiver = "(Gallaria360 Receiver)";
			dmr = "(Gallaria360 DMR)";
		}

		/// <summary>
		/// Besides the OEM type, this also turns off semantic-view switching. All other switches
		/// keep their current values.
		/// </summary>
		public static void HPConfigureInit()
		{
			CanChangeSemanticView = false;
			AGOEMType = OEMType.HP;
		}

		public static void FJSConfigureInit()
		{
			AGOEMType = OEMType.FJ;
		}

		public static void CYSALINConfigureInit()
		{
			AGOEMType = OEMType.CYSALIN;
		}

		/// <summary>
		/// Unlike CYSALINConfigureInit, this also overwrites names, labels, the privacy link and
		/// most feature switches. It leaves helpURL unchanged, so the help link stays whatever was
		/// set last.
		/// </summary>
		public static void CYSALINConfigureInit2()
		{
			AGOEMType = OEMType.CYSALIN;

			ProductName = "True Link 2.0";
			RemotePCProductName = "True Link 2.0 Utility";
			playtoreceiver = "(True Link 2.0 Receiver)";
			dmr = "(True Link 2.0 DMR)";

			SupportDB = false;
			beHGSupport = false;
			SupportDlna = true;
			SupportResolutionPlus = true;
			IsAggregatesSupport = false;
			bTransferHistorySaved = false;
			bHomePageSupport = false;
			SuooprtTV = false;
			bSkydriveSupport = true;
			privacyURL = "http://www.vendor.example/intouch/truelink-plus/oem/privacy/index.html";
			bMusicOnly = false;
		}
		
		/// <summary>
		/// Shares OEMType.CYSALIN with the CYSALIN presets, so code that branches on AGOEMType
		/// alone cannot tell these product lines apart.
		/// </summary>
		public static void TSBMLProjConfigureInit()
		{
			AGOEMType = OEMType.CYSALIN;

			ProductName = "gallaRia TrueLink+ Phone";
			RemotePCProductName = "pConnect 1.0 Utility";
			playtoreceiver = "(pConnect 1.0 Receiver)";
			dmr = "(pConnect 2.0 DMR)";

			SupportDB = false;
			beHGSupport = false;
			SupportDlna = true;
			SupportResolutionPlus = false;
			IsAggregatesSupport = false;
			bTransferHistorySaved = false;
			bHomePageSupport = true;
			SuooprtTV = false;
			bSkydriveSupport = false;
			// This privacy link and the help link below equal the field initializers, so this
			// preset puts back the startup links after another preset changed them.
			privacyURL = "http://www.vendor-jp.example/soft/oem/truelink-plus-phone/privacy-policy/ja-jp/";
			bMusicOnly = false;
			helpURL = "http://www.vendor.example/intouch/truelink-plus-phone/oem/V1-Manual/index.html";
		}
		
		/// <summary>
		/// Sets the same feature switches as TSBMLProjConfigureInit; only the OEM type, names,
		/// labels and links differ. Like that preset, and unlike CYSALINConfigureInit2, it also
		/// sets helpURL.
		/// </summary>
		public static void OwnMLProjConfigureInit()
		{
			AGOEMType = OEMType.OWn;

			ProductName = "gallaRia pConnect!";
			RemotePCProductName = "pConnect 1.0 Utility";
			playtoreceiver = "(gallaRia pConnect! Receiver)";
			dmr = "(gallaRia pConnect! DMR)";

			SupportDB = false;
			beHGSupport = false;
			SupportDlna = true;
			SupportResolutionPlus = false;
			IsAggregatesSupport = false;
			bTransferHistorySaved = false;
			bHomePageSupport = true;
			SuooprtTV = false;
			bSkydriveSupport = false;
			privacyURL = "http://www.vendor-jp.example/generic/pconnect/privacy-policy";
			bMusicOnly = false;
			helpURL = "http://www.vendor.example/intouch/pConnect!/generic/V1-Manual/index.html";
		}
	}
}
