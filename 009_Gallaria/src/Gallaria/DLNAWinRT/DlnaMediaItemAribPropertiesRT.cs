/*
 * Plain holder of ARIB-related metadata for a media item: object type, description lines,
 * component types, copy control and several flags. It has no logic.
 */
using System;

using OpenSource.UPnP.AV.CdsMetadata;

namespace Gallaria.DLNAWinRT
{
    public class DlnaMediaItemAribPropertiesRT
    {
        public string ObjectType;
        public string[] LongDescription;
        public UInt32 VideoComponentType;
        public UInt32 AudioComponentType;
        public string CopyControlInfo;
        public bool DataProgramInfo;
        public bool MultiViewInfo;
        public bool CaptionInfo;
        public bool MultiESInfo;
        public bool CaProgramInfo;

        public DlnaMediaItemAribPropertiesRT()
        {
        }
    }
}
