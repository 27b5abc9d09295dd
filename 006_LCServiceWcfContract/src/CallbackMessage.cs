/*
 * Data contracts for callback messages sent to a client. A CallbackMessage carries a
 * CallbackMessageType and at most one payload: either a CallbackMessageArgs, or the DlnaMessage
 * member for DLNA session events. Each typed constructor chains to the type-only constructor and
 * then builds a CallbackMessageArgs whose matching constructor fills exactly one member. The other
 * members stay null and, with EmitDefaultValue false, are left out of the serialized message. The
 * remaining classes are small payload and information records, and MobileInfo can be built
 * straight from a DLNA device description.
 */
using System;
using System.Runtime.Serialization;
using Gallaria.DLNAWinRT;

namespace LCService.Wcf.Contract
{
	/// <summary>
	/// 请注意，客户端和服务端的回调数据合约不应该一样，*客户端的回调数据合约的命名空间经常不一样
	/// </summary>
	[DataContract]
	public class CallbackMessageArgs
	{
		/// <summary>
		/// Leaves every payload member null, so an instance built this way serializes with no
		/// payload elements at all.
		/// </summary>
		public CallbackMessageArgs()
		{
		}

		/// <summary>
		/// Each single-argument constructor below sets only its own payload member, so one instance
		/// carries one payload while all the others stay null.
		/// </summary>
		public CallbackMessageArgs(PairStatus pairStatus)
		{
			PairStatus = pairStatus;
		}

		public CallbackMessageArgs(ConnectionStatus connectionStatus)
		{
			ConnectionStatus = connectionStatus;
		}

		public CallbackMessageArgs(BatchInfo groupTransferStatus)
		{
			GroupTransferStatus = groupTransferStatus;
		}

		public CallbackMessageArgs(ClipboardItem clipboardString)
		{
			ClipboardString = clipboardString;
		}

		public CallbackMessageArgs(NetworkConnectionStatus networkStatus)
		{
			NetworkConnectionStatus = networkStatus;
		}

		/// <summary>
		/// MobileBackgroundType is a value type, so with EmitDefaultValue false its default value
		/// is not written and reads back as that same default.
		/// </summary>
		public CallbackMessageArgs(MobileBackgroundType type)
		{
			MobileBackground = type;
		}

		/// <summary>
		/// 配对状态
		/// </summary>
		[DataMember(EmitDefaultValue = false, IsRequired = false)]
		public PairStatus PairStatus { get; set; }

		/// <summary>
		/// 连接状态
		/// </summary>
		[DataMember(EmitDefaultValue = false, IsRequired = false)]
		public ConnectionStatus ConnectionStatus { get; set; }

		/// <summary>
		/// 批次文件传输状态
		/// </summary>
		[DataMember(EmitDefaultValue = false, IsRequired = false)]
		public BatchInfo GroupTransferStatus { get; set; }

		/// <summary>
		/// 剪切板的同步的文本
		/// </summary>
		[DataMember(EmitDefaultValue = false, IsRequired = false)]
		public ClipboardItem ClipboardString { get; set; }

		/// <summary>
		/// 手机的网络状态, 当true的时候，允许用户操作PC的文件。当false时，禁止用户进行PC文件相关操作(包括:连接、收集文件、发送文件、传输文件)。
		/// </summary>
		[DataMember(EmitDefaultValue = false, IsRequired = false)]
		public NetworkConnectionStatus NetworkConnectionStatus { get; set; }

		/// <summary>
		/// 手机后台
		/// </summary>
		[DataMember(EmitDefaultValue = false, IsRequired = false)]
		public MobileBackgroundType MobileBackground { set; get; }
	}

	[DataContract]
	public class ClipboardItem
	{
		public ClipboardItem()
		{
		}

		/// <summary>
		/// Neither member turns off EmitDefaultValue, so a null Content is still written to the
		/// wire as a null element.
		/// </summary>
		public ClipboardItem(ClipboardItemType type, string content)
		{
			Type = type;
			Content = content;
		}

		/// <summary>
		/// 文本，base64文本
		/// </summary>
		[DataMember]
		public string Content { get; set; }

		/// <summary>
		/// 文本类型
		/// </summary>
		[DataMember]
		public ClipboardItemType Type { get; set; }
	}

	[DataContract]
	public class CallbackMessage
	{
		public CallbackMessage()
		{ }

		/// <summary>
		/// Sets only the type; every typed constructor below chains here first, so MessageType is
		/// set before MessageArgs is built.
		/// </summary>
		public CallbackMessage(CallbackMessageType type)
		{
			MessageType = type;
		}

		public CallbackMessage(CallbackMessageType type, PairStatus pairStatus)
			: this(type)
		{
			MessageArgs = new CallbackMessageArgs(pairStatus);
		}

		public CallbackMessage(CallbackMessageType type, ConnectionStatus connectionStatus)
			: this(type)
		{
			MessageArgs = new CallbackMessageArgs(connectionStatus);
		}

		public CallbackMessage(CallbackMessageType type, BatchInfo groupTransferStatus)
			: this(type)
		{
			MessageArgs = new CallbackMessageArgs(groupTransferStatus);
		}

		public CallbackMessage(CallbackMessageType type, ClipboardItem clipboardString)
		 : this(type)
		{
			MessageArgs = new CallbackMessageArgs(clipboardString);
		}

		public CallbackMessage(CallbackMessageType type, NetworkConnectionStatus networkStatus)
			: this(type)
		{
			MessageArgs = new CallbackMessageArgs(networkStatus);
		}

		public CallbackMessage(CallbackMessageType type, MobileBackgroundType backgroundType)
			 : this(type)
		{
			MessageArgs = new CallbackMessageArgs(backgroundType);
		}

		/// <summary>
		/// No constructor sets this, so it stays 0 unless assigned; it is always serialized because
		/// EmitDefaultValue is left at true.
		/// </summary>
		[DataMember]
		public int MsgCount { get; set; }

		[DataMember]
		public CallbackMessageType MessageType { get; set; }

		/// <summary>
		/// Null when built by the type-only or SessionEventArgs constructors, and then omitted from
		/// the serialized form.
		/// </summary>
		[DataMember(EmitDefaultValue = false, IsRequired = false)]
		public CallbackMessageArgs MessageArgs { get; set; }

		/// <summary>
		/// DLNA session events skip CallbackMessageArgs: the type is fixed to DlnaMessage and the
		/// event args go into their own member.
		/// </summary>
		public CallbackMessage(SessionEventArgs args)
			: this(CallbackMessageType.DlnaMessage)
		{
			DlnaMessage = args;
		}

		[DataMember(EmitDefaultValue = false, IsRequired = false)]
		public SessionEventArgs DlnaMessage { get; set; }
	}

	[DataContract]
	public class FuntionStatus
	{
		public FuntionStatus()
		{
		}

		/// <summary>
		/// All three flags are serialized even when false, because EmitDefaultValue is not turned
		/// off here.
		/// </summary>
		public FuntionStatus(bool fileTransfer, bool message, bool contact)
		{
			FileTransfer = fileTransfer;
			Message = message;
			Contact = contact;
		}

		/// <summary>
		/// 文件传输
		/// </summary>
		[DataMember]
		public bool FileTransfer { set; get; }

		/// <summary>
		/// 短讯
		/// </summary>
		[DataMember]
		public bool Message { set; get; }

		/// <summary>
		/// 联系人
		/// </summary>
		[DataMember]
		public bool Contact { set; get; }
	}

	[DataContract]
	public class PairStatus
	{
		public PairStatus()
		{ }

		/// <summary>
		/// Because the flag sits inside a class, a CallbackMessageArgs member can be null and
		/// omitted, which the wire tells apart from an object holding false.
		/// </summary>
		public PairStatus(bool paired)
		{
			Paired = paired;
		}

		[DataMember]
		public bool Paired { get; set; }
	}

	[DataContract]
	public class ConnectionStatus
	{
		public ConnectionStatus()
		{ }

		public ConnectionStatus(bool connected)
		{
			Connected = connected;
		}

		[DataMember]
		public bool Connected { get; set; }
	}

	[DataContract]
	public class ProcessInfo
	{
		public ProcessInfo()
		{ }

		public ProcessInfo(string commandLine, string parameters)
		{
			CommandLine = commandLine;
			Parameters = parameters;
		}

		/// <summary>
		/// The wire names are fixed by Name, so the C# properties can be renamed freely, but
		/// changing these strings changes the serialized form.
		/// </summary>
		[DataMember(Name = "command_line")]
		public string CommandLine { get; set; }

		[DataMember(Name = "parameters")]
		public string Parameters { get; set; }
	}

	[DataContract]
	public class NetworkConnectionStatus
	{
		public NetworkConnectionStatus()
		{ }

		public NetworkConnectionStatus(bool available)
		{
			Available = available;
		}

		[DataMember]
		public bool Available { get; set; }
	}

	[DataContract]
	public class UserSessionInfo
	{
		public UserSessionInfo()
		{ }

		public UserSessionInfo(string clipboard)
		{
			ClipboardString = clipboard;
		}

		/// <summary>
		/// The two non-default constructors fill separate members: this one sets the folder paths
		/// and user name, the other only ClipboardString; null members are omitted when serialized.
		/// </summary>
		public UserSessionInfo(string picturePath, string videoPath, string myDoc, string myMusic, string appData, string userName)
		{
			MyPictures = picturePath;
			MyVideos = videoPath;
			MyDoc = myDoc;
			MyMusic = myMusic;
			AppData = appData;
			UserName = userName;
		}

		[DataMember(EmitDefaultValue = false, IsRequired = false)]
		public string MyPictures { get; set; }

		[DataMember(EmitDefaultValue = false, IsRequired = false)]
		public string MyVideos { get; set; }

		[DataMember(EmitDefaultValue = false, IsRequired = false)]
		public string MyDoc { get; set; }

		[DataMember(EmitDefaultValue = false, IsRequired = false)]
		public string MyMusic { get; set; }

		[DataMember(EmitDefaultValue = false, IsRequired = false)]
		public string AppData { get; set; }

		[DataMember(EmitDefaultValue = false, IsRequired = false)]
		public string ClipboardString { set; get; }

		[DataMember(EmitDefaultValue = false, IsRequired = false)]
		public string UserName { set; get; }
	}

	/// <summary>
	/// 移动设备信息
	/// </summary>
	[DataContract]
	public class MobileInfo
	{
		public MobileInfo(DlnaDeviceInformationRT ddirt)
		{
			// With a manufacturer "Maker" and model "X1", ModleName becomes "Maker-X1"; a null or
			// empty manufacturer gives just "X1". OSVersion joins name and version with a space,
			// for example "Android 9".
			ModleName = string.IsNullOrEmpty(ddirt.DeviceManufacturer) ? ddirt.DeviceModel : string.Format("{0}-{1}", ddirt.DeviceManufacturer, ddirt.DeviceModel);
			OSVersion = string.Format("{0} {1}", ddirt.OSName, ddirt.OSVersion);
			AndroidOSVersion = ddirt.ApiLevel;
		}

		public MobileInfo(string model, string os, int apilevel)
		{
			ModleName = model;
			OSVersion = os;
			AndroidOSVersion = apilevel;
		}

		/// <summary>
		/// Each longer constructor chains through the shorter one and adds one member; if it is not
		/// given, ProtocolVersion stays null and IsSupportCellar stays false.
		/// </summary>
		public MobileInfo(string model, string os, int apilevel, string pVersion)
			: this(model, os, apilevel)
		{
			ProtocolVersion = pVersion;
		}

		public MobileInfo(string model, string os, int apilevel, string pVersion, bool isSupportCaller)
			: this(model, os, apilevel, pVersion)
		{
			IsSupportCellar = isSupportCaller;
		}

		/// <summary>
		/// 设备名称
		/// </summary>
		[DataMember]
		public string ModleName { set; get; }

		/// <summary>
		/// 设备操作系统版本
		/// </summary>
		[DataMember]
		public string OSVersion { set; get; }

		/// <summary>
		/// Android操作系统版本
		/// </summary>
		[DataMember]
		public int AndroidOSVersion { set; get; }

		/// <summary>
		/// 协议版本
		/// </summary>
		[DataMember]
		public string ProtocolVersion { set; get; }

		/// <summary>
		/// 是否支持电联
		/// </summary>
		[DataMember]
		public bool IsSupportCellar { set; get; }
	}
}
