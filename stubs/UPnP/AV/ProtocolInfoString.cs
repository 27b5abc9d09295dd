// Part of the small replacement of the UPnP stack's AV part (see README, stubs): the protocolInfo
// string "protocol:network:mimetype:info" with the DLNA fields of its fourth part.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace OpenSource.UPnP.AV.CdsMetadata
{
    public partial class ProtocolInfoString
    {
        public string Protocol = "*";
        public string Network = "*";
        public string MimeType = "*";
        /// <summary>The fourth field as it stands ("*" or the DLNA.ORG_ parameters).</summary>
        public string ContentFeature = "*";

        // DLNA.ORG_PN
        public string Profile;
        // DLNA.ORG_OP
        public bool SupportsTimeBasedSeek;
        public bool SupportsByteBasedSeek;
        // DLNA.ORG_CI
        public bool IsConvertedContent;
        // DLNA.ORG_MAXSP
        public int MaxSpeed_Major;
        public int MaxSpeed_Minor;
        /// <summary>A dlna-playsingle:// resource.</summary>
        public bool IsPlaySingleUri;
        // DLNA.ORG_FLAGS, primary flags
        public bool SenderPaced;
        public bool LimitedOperations_TimeBasedSeek;
        public bool LimitedOperations_ByteBasedSeek;
        public bool DLNAPlayContainer;
        public bool S0_Increasing;
        public bool SN_Increasing;
        public bool RTSP_Pause;
        public bool TM_S;
        public bool TM_I;
        public bool TM_B;
        public bool HTTP_Stalling;
        public bool LinkProtected;
        public bool ClearTextByteSeek_Full;
        public bool LimitedOperations_ClearTextByteSeek;
        public int DLNA_Major_Version;
        public int DLNA_Minor_Version;

        private const uint SP_FLAG = 1u << 31, LOP_NPT = 1u << 30, LOP_BYTES = 1u << 29, PLAYCONTAINER = 1u << 28,
            S0_INCREASING = 1u << 27, SN_INCREASING = 1u << 26, RTSP_PAUSE = 1u << 25, TM_S_FLAG = 1u << 24,
            TM_I_FLAG = 1u << 23, TM_B_FLAG = 1u << 22, HTTP_STALLING = 1u << 21, DLNA_V15 = 1u << 20,
            LP_FLAG = 1u << 16, CLEARTEXTBYTESEEK_FULL = 1u << 15, LOP_CLEARTEXTBYTES = 1u << 14;

        /// <summary>A new protocolInfo of a DLNA 1.5 sender.</summary>
        public ProtocolInfoString()
        {
            DLNA_Major_Version = 1;
            DLNA_Minor_Version = 5;
        }

        public ProtocolInfoString(string protocolInfo)
        {
            string[] f = (protocolInfo ?? "").Trim().Split(new char[] { ':' }, 4);
            if (f.Length > 0 && f[0] != "") Protocol = f[0];
            if (f.Length > 1) Network = f[1];
            if (f.Length > 2) MimeType = f[2];
            if (f.Length > 3) ContentFeature = f[3];
            IsPlaySingleUri = Protocol.StartsWith("dlna-playsingle", StringComparison.OrdinalIgnoreCase);
            ParseContentFeature(ContentFeature);
        }

        public static ProtocolInfoString CreateHttpGetProtocolInfoStringWithMimeType(string mimeType)
        {
            return new ProtocolInfoString("http-get:*:" + mimeType + ":*");
        }

        private void ParseContentFeature(string info)
        {
            foreach (string part in info.Split(';'))
            {
                int eq = part.IndexOf('=');
                if (eq < 0) continue;
                string name = part.Substring(0, eq).Trim().ToUpperInvariant();
                string val = part.Substring(eq + 1).Trim();
                switch (name)
                {
                    case "DLNA.ORG_PN":
                        Profile = val;
                        break;
                    case "DLNA.ORG_OP":
                        SupportsTimeBasedSeek = val.Length > 0 && val[0] == '1';
                        SupportsByteBasedSeek = val.Length > 1 && val[1] == '1';
                        break;
                    case "DLNA.ORG_CI":
                        IsConvertedContent = val == "1";
                        break;
                    case "DLNA.ORG_MAXSP":
                        string[] sp = val.Split('.');
                        int.TryParse(sp[0], out MaxSpeed_Major);
                        if (sp.Length > 1) int.TryParse(sp[1], out MaxSpeed_Minor);
                        break;
                    case "DLNA.ORG_FLAGS":
                        uint flags;
                        if (val.Length >= 8 && uint.TryParse(val.Substring(0, 8), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out flags))
                        {
                            SenderPaced = (flags & SP_FLAG) != 0;
                            LimitedOperations_TimeBasedSeek = (flags & LOP_NPT) != 0;
                            LimitedOperations_ByteBasedSeek = (flags & LOP_BYTES) != 0;
                            DLNAPlayContainer = (flags & PLAYCONTAINER) != 0;
                            S0_Increasing = (flags & S0_INCREASING) != 0;
                            SN_Increasing = (flags & SN_INCREASING) != 0;
                            RTSP_Pause = (flags & RTSP_PAUSE) != 0;
                            TM_S = (flags & TM_S_FLAG) != 0;
                            TM_I = (flags & TM_I_FLAG) != 0;
                            TM_B = (flags & TM_B_FLAG) != 0;
                            HTTP_Stalling = (flags & HTTP_STALLING) != 0;
                            LinkProtected = (flags & LP_FLAG) != 0;
                            ClearTextByteSeek_Full = (flags & CLEARTEXTBYTESEEK_FULL) != 0;
                            LimitedOperations_ClearTextByteSeek = (flags & LOP_CLEARTEXTBYTES) != 0;
                            if ((flags & DLNA_V15) != 0)
                            {
                                DLNA_Major_Version = 1;
                                DLNA_Minor_Version = 5;
                            }
                        }
                        break;
                }
            }
        }

        /// <summary>The fourth field written from the DLNA members: "DLNA.ORG_PN=...;DLNA.ORG_OP=..;DLNA.ORG_CI=.;DLNA.ORG_FLAGS=...".</summary>
        public string DLNA_Serialize_ContentFeature()
        {
            uint flags = 0;
            if (SenderPaced) flags |= SP_FLAG;
            if (LimitedOperations_TimeBasedSeek) flags |= LOP_NPT;
            if (LimitedOperations_ByteBasedSeek) flags |= LOP_BYTES;
            if (DLNAPlayContainer) flags |= PLAYCONTAINER;
            if (S0_Increasing) flags |= S0_INCREASING;
            if (SN_Increasing) flags |= SN_INCREASING;
            if (RTSP_Pause) flags |= RTSP_PAUSE;
            if (TM_S) flags |= TM_S_FLAG;
            if (TM_I) flags |= TM_I_FLAG;
            if (TM_B) flags |= TM_B_FLAG;
            if (HTTP_Stalling) flags |= HTTP_STALLING;
            if (LinkProtected) flags |= LP_FLAG;
            if (ClearTextByteSeek_Full) flags |= CLEARTEXTBYTESEEK_FULL;
            if (LimitedOperations_ClearTextByteSeek) flags |= LOP_CLEARTEXTBYTES;
            if (DLNA_Major_Version > 1 || (DLNA_Major_Version == 1 && DLNA_Minor_Version >= 5)) flags |= DLNA_V15;

            List<string> parts = new List<string>();
            if (!string.IsNullOrEmpty(Profile)) parts.Add("DLNA.ORG_PN=" + Profile);
            parts.Add("DLNA.ORG_OP=" + (SupportsTimeBasedSeek ? "1" : "0") + (SupportsByteBasedSeek ? "1" : "0"));
            parts.Add("DLNA.ORG_CI=" + (IsConvertedContent ? "1" : "0"));
            if (MaxSpeed_Major != 0 || MaxSpeed_Minor != 0) parts.Add("DLNA.ORG_MAXSP=" + MaxSpeed_Major + "." + MaxSpeed_Minor);
            if (flags != 0) parts.Add("DLNA.ORG_FLAGS=" + flags.ToString("X8", CultureInfo.InvariantCulture) + new string('0', 24));
            return string.Join(";", parts);
        }

        /// <summary>True when a resource of protocolInfo other can be played by a sink that declares this one ("*" matches anything).</summary>
        public bool Matches(ProtocolInfoString other)
        {
            return Field(Protocol, other.Protocol) && Field(Network, other.Network)
                && Field(MimeType.Split(';')[0].Trim(), other.MimeType.Split(';')[0].Trim());
        }

        private static bool Field(string a, string b)
        {
            return a == "*" || b == "*" || string.Equals(a, b, StringComparison.OrdinalIgnoreCase);
        }

        public override string ToString()
        {
            return Protocol + ":" + Network + ":" + MimeType + ":" + (string.IsNullOrEmpty(ContentFeature) ? "*" : ContentFeature);
        }
    }
}
