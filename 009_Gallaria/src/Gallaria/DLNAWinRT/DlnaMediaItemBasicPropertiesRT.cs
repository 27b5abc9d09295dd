/*
 * Plain holder of a content directory entry's core fields, such as IDs, title, media class,
 * container flags and upload URI. pConnectFileProperties starts at ulong.MaxValue; every other
 * field starts at its type default.
 */
using System;

using OpenSource.Utilities;
using OpenSource.UPnP.AV.CdsMetadata;

namespace Gallaria.DLNAWinRT
{
    public class DlnaMediaItemBasicPropertiesRT
    {
        public string ID;
        public string ParentID;
        public string Title;

        public int MediaClass;
        public string MediaClassString;

        public bool Restricted;
        public int DlnaManaged;
        public string Creator;
        public bool isContainer;
        public int ChildCount;
        public bool Searchable;
        public string RefID;
        public Uri UploadUri;

        public ulong pConnectFileProperties = ulong.MaxValue;

        public DlnaMediaItemBasicPropertiesRT()
        {
        }
    }
}
