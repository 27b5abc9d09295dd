/*
 * Turns one content directory object from the UPnP library, either an item or a container, into
 * plain property objects for Windows Runtime callers. InitProperties fills the basic, descriptive
 * and ARIB broadcast properties from the object's property table, taking the first value of each.
 * For items only, InitMediaResource then copies each resource and its protocol info. It must run
 * second because it reads AlbumArtURL, which InitProperties has already set, to fall back to a
 * thumbnail resource. Resource and ProtocolInfo prefer the first resource that is not a JPEG_TN or
 * PNG_TN thumbnail.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using OpenSource.UPnP.AV;
using OpenSource.UPnP.AV.MediaServer.CP;
using OpenSource.UPnP.AV.CdsMetadata;
using OpenSource.Utilities;

namespace Gallaria.DLNAWinRT
{
    /// <summary>
    /// DlnaMediaItemRT represents a single media object, as defined by MediaItem
    /// </summary>
    public class DlnaMediaItemRT : IDlnaMediaItemRT
    {
        /// <summary>
        /// Shared tag table that maps property name constants to the keys used to index the
        /// property table.
        /// </summary>
        private static Tags T = Tags.GetInstance();

        private DlnaMediaItemBasicPropertiesRT _BasicProperties = null;
        private DlnaMediaItemPropertiesRT _ItemProperties = null;
        private DlnaMediaItemAribPropertiesRT _AribProperties = null;
        /// <summary>
        /// Stays null for containers, because only the item constructor calls InitMediaResource.
        /// </summary>
        private DlnaMediaResourceRT[] _MediaResources = null;
        private IUPnPMedia _MediaObject = null;

        /// <summary>
        /// Each lookup returns a list of values or null, and only the first value is used unless
        /// noted. A property missing from the table leaves its field at its default.
        /// </summary>
        private void InitProperties(MediaObject obj)
        {
            IMediaProperties properties = obj.Properties;

            _BasicProperties = new DlnaMediaItemBasicPropertiesRT();
            _BasicProperties.ID = obj.ID;
            _BasicProperties.ParentID = obj.ParentID;
            _BasicProperties.Title = obj.Title;
            _BasicProperties.MediaClassString = obj.Class.FullClassName;
            _BasicProperties.Restricted = obj.IsRestricted;
            _BasicProperties.Creator = obj.Creator;
            _BasicProperties.isContainer = obj.IsContainer;

            IList property;
            // Containers get a child count and a searchable flag, and items get a reference ID.
            // The casts below depend on the constructor that was called.
            if (_BasicProperties.isContainer)
            {
                CpMediaContainer container = obj as CpMediaContainer;
                property = properties[T[_ATTRIB.childCount]];
                if (property != null && property.Count > 0)
                {
                    // A value that does not parse leaves ChildCount at 0, because TryParse writes
                    // 0 on failure.
                    int.TryParse(property[0].ToString(), out _BasicProperties.ChildCount);
                }


                _BasicProperties.Searchable = container.IsSearchable;
            }
            else
            {
                CpMediaItem item = obj as CpMediaItem;
                _BasicProperties.RefID = item.RefID;
            }

            // The object is created before the lookups, so Properties stays non-null even if a
            // cast below throws. Any fields after the failing one are left unset.
            try
            {
                _ItemProperties = new DlnaMediaItemPropertiesRT();

                property = properties[T[CommonPropertyNames.description]];
                if (property != null && property.Count > 0)
                {
                    _ItemProperties.Description = property[0].ToString();
                }

                property = properties[T[CommonPropertyNames.rating]];
                if (property != null && property.Count > 0)
                {
                    _ItemProperties.Rating = property[0].ToString();
                }

                property = properties[T[CommonPropertyNames.date]];
                if (property != null && property.Count > 0)
                {
                    _ItemProperties.Date = property[0].ToString();
                }

                property = properties[T[CommonPropertyNames.album]];
                if (property != null && property.Count > 0)
                {
                    _ItemProperties.Album = property[0].ToString();
                }

                property = properties[T[CommonPropertyNames.genre]];
                if (property != null && property.Count > 0)
                {
                    _ItemProperties.Genre = property[0].ToString();
                }

                property = properties[T[CommonPropertyNames.artist]];
                if (property != null && property.Count > 0)
                {
                    _ItemProperties.Artist = property[0].ToString();
                }

                property = properties[T[CommonPropertyNames.albumArtURI]];
                if (property != null && property.Count > 0)
                {
                    // Expects a PropertyUri value. If the value has another type, the cast throws,
                    // and the exception is caught and logged below.
                    _ItemProperties.AlbumArtURL = ((PropertyUri)property[0])._Value.AbsoluteUri;
                }

                property = properties[T[CommonPropertyNames.originalTrackNumber]];
                if (property != null && property.Count > 0)
                {
                    _ItemProperties.OriginalTrackNumber = ((PropertyInt)property[0])._Value;
                }
                else
                {
                    // -1 marks a missing track number so it can be told apart from a real value.
                    // ChannelNr below follows the same rule.
                    _ItemProperties.OriginalTrackNumber = -1;
                }

                property = properties[T[CommonPropertyNames.longDescription]];
                if (property != null && property.Count > 0)
                {
                    _ItemProperties.LongDescription = property[0].ToString();
                }

                property = properties[T[CommonPropertyNames.channelName]];
                if (property != null && property.Count > 0)
                {
                    _ItemProperties.ChannelName = property[0].ToString();
                }

                property = properties[T[CommonPropertyNames.channelNr]];
                if (property != null && property.Count > 0)
                {
                    _ItemProperties.ChannelNr = ((PropertyInt)property[0])._Value;
                }
                else
                {
                    _ItemProperties.ChannelNr = -1;
                }

                property = properties[T[CommonPropertyNames.scheduledStartTime]];
                if (property != null && property.Count > 0)
                {
                    _ItemProperties.ScheduledStartTime = ((PropertyDateTime)property[0])._Value;
                }

                property = properties[T[CommonPropertyNames.scheduledEndTime]];
                if (property != null && property.Count > 0)
                {
                    _ItemProperties.ScheduledEndTime = ((PropertyDateTime)property[0])._Value;
                }
            }
            catch (Exception exc)
            {
                EventLogger.Log(exc);
            }

            // Kept in a separate try so a failure here does not discard the properties already
            // read above.
            try
            {
                property = properties[T[CommonPropertyNames.pConnectFileProperties]];
                if (property != null && property.Count > 0)
                {
                    String pConnectFileProperties = ((PropertyString)property[0])._Value;
                    // A value that is not a decimal number throws here, and the ARIB block after
                    // it is then skipped.
                    _BasicProperties.pConnectFileProperties = ulong.Parse(pConnectFileProperties);
                }
                

                property = properties[T[CommonPropertyNames.objectType]];
                // ARIB properties exist only for items that carry an objectType. Otherwise
                // AribProperties stays null.
                if (property != null && property.Count > 0 && !_BasicProperties.isContainer)
                {
                    _AribProperties = new DlnaMediaItemAribPropertiesRT();
                    _AribProperties.ObjectType = property[0].ToString();

                    property = properties[T[CommonPropertyNames.aribLongDescription]];
                    if (property != null && property.Count > 0)
                    {
                        // All values of this property are copied, unlike the first-value-only rule
                        // used elsewhere.
                        _AribProperties.LongDescription = new String[property.Count];
                        for (int i = 0; i < property.Count; i++)
                        {
                            _AribProperties.LongDescription[i] = property[i].ToString();
                        }
                    }

                    property = properties[T[CommonPropertyNames.videoComponentType]];
                    if (property != null && property.Count > 0)
                    {
                        _AribProperties.VideoComponentType = ((PropertyUInt)property[0])._Value;
                    }

                    property = properties[T[CommonPropertyNames.audioComponentType]];
                    if (property != null && property.Count > 0)
                    {
                        _AribProperties.AudioComponentType = ((PropertyUInt)property[0])._Value;
                    }

                    property = properties[T[CommonPropertyNames.copyControlInfo]];
                    if (property != null && property.Count > 0)
                    {
                        _AribProperties.CopyControlInfo = property[0].ToString();
                    }

                    property = properties[T[CommonPropertyNames.dataProgramInfo]];
                    if (property != null && property.Count > 0)
                    {
                        _AribProperties.DataProgramInfo = ((PropertyBool)property[0])._Value;
                    }

                    property = properties[T[CommonPropertyNames.multiViewInfo]];
                    if (property != null && property.Count > 0)
                    {
                        _AribProperties.MultiViewInfo = ((PropertyBool)property[0])._Value;
                    }

                    property = properties[T[CommonPropertyNames.captionInfo]];
                    if (property != null && property.Count > 0)
                    {
                        _AribProperties.CaptionInfo = ((PropertyBool)property[0])._Value;
                    }

                    property = properties[T[CommonPropertyNames.multiESInfo]];
                    if (property != null && property.Count > 0)
                    {
                        _AribProperties.MultiESInfo = ((PropertyBool)property[0])._Value;
                    }

                    property = properties[T[CommonPropertyNames.caProgramInfo]];
                    if (property != null && property.Count > 0)
                    {
                        _AribProperties.CaProgramInfo = ((PropertyBool)property[0])._Value;
                    }
                }
            }
            catch (Exception exc)
            {
                EventLogger.Log(exc);
            }

        }

        /// <summary>
        /// Builds one DlnaMediaResourceRT per resource, in the same order as the item's resources.
        /// Optional fields are set only when the matching Has flag is true; otherwise they keep
        /// their defaults.
        /// </summary>
        private void InitMediaResource(CpMediaItem item)
        {
            IMediaResource[] resources = item.Resources;
            this._MediaResources = new DlnaMediaResourceRT[resources.Length];
            for (int i=0; i<resources.Length; i++)
            {
                IMediaResource res = resources[i];
                var mediaResource = new DlnaMediaResourceRT();
                mediaResource.URI = res.ContentUri;
                mediaResource.ImportURI = res.ImportUri;
                if (res.HasSize)
                {
                    mediaResource.Size = (long)res.Size.m_Value;
                }
                if (res.HasResolution)
                {
                    mediaResource.ResolutionX = res.Resolution.Width;
                    mediaResource.ResolutionY = res.Resolution.Height;
                }
                if (res.HasDuration)
                {
                    // Duration is stored in milliseconds, so a duration of 1:30 becomes 90000.
                    mediaResource.Duration = (long)res.Duration.m_Value.TotalMilliseconds;
                }
                if (res.HasBitrate)
                {
                    mediaResource.Bitrate = (int)res.Bitrate.m_Value;
                }
                if (res.HasSampleFrequency)
                {
                    mediaResource.SampleFrequency = (int)res.SampleFrequency.m_Value;
                }
                if (res.HasBitsPerSample)
                {
                    mediaResource.BitPerSample = (int)res.BitsPerSample.m_Value;
                }
                if (res.HasNrAudioChannels)
                {
                    mediaResource.NumberOfChannels = (int)res.nrAudioChannels.m_Value;
                }
                if (res.HasColorDepth)
                {
                    mediaResource.ColorDepth = (int)res.ColorDepth.m_Value;
                }
                if (res.HasProtection)
                {
                    mediaResource.Protection = res.Protection;
                }
                // Copies every protocol info flag one by one into a Windows Runtime type, so
                // callers never touch the library's object.
                var protInfo = res.ProtocolInfo;
                var protInfoRT = new DlnaProtocolInfoRT();
                protInfoRT.Profile = protInfo.Profile;
                protInfoRT.MimeType = protInfo.MimeType;
                protInfoRT.ContentFeatures = protInfo.ContentFeature;
                protInfoRT.SupportsTimeBasedSeek = protInfo.SupportsTimeBasedSeek;
                protInfoRT.SupportsByteBasedSeek = protInfo.SupportsByteBasedSeek;
                protInfoRT.IsConvertedContent = protInfo.IsConvertedContent;
                protInfoRT.IsPlaySingleUri = protInfo.IsPlaySingleUri;
                protInfoRT.SenderPaced = protInfo.SenderPaced;
                protInfoRT.LimitedOperations_TimeBasedSeek = protInfo.LimitedOperations_TimeBasedSeek;
                protInfoRT.LimitedOperations_ByteBasedSeek = protInfo.LimitedOperations_ByteBasedSeek;
                protInfoRT.DLNAPlayContainer = protInfo.DLNAPlayContainer;
                protInfoRT.S0_Increasing = protInfo.S0_Increasing;
                protInfoRT.SN_Increasing = protInfo.SN_Increasing;
                protInfoRT.RTSP_Pause = protInfo.RTSP_Pause;
                protInfoRT.HTTP_Stalling = protInfo.HTTP_Stalling;
                protInfoRT.TM_S = protInfo.TM_S;
                protInfoRT.TM_I = protInfo.TM_I;
                protInfoRT.TM_B = protInfo.TM_B;
                protInfoRT.LinkProtected = protInfo.LinkProtected;
                protInfoRT.ClearTextByteSeek_Full = protInfo.ClearTextByteSeek_Full;
                protInfoRT.LimitedOperations_ClearTextByteSeek = protInfo.LimitedOperations_ClearTextByteSeek;
                protInfoRT.MaxSpeed_Major = protInfo.MaxSpeed_Major;
                protInfoRT.MaxSpeed_Minor = protInfo.MaxSpeed_Minor;
                protInfoRT.DLNA_Major_Version = protInfo.DLNA_Major_Version;
                protInfoRT.DLNA_Minor_Version = protInfo.DLNA_Minor_Version;
                mediaResource.ProtocolInfo = protInfoRT;


                _MediaResources[i] = mediaResource;
                // Fallback album art: when no albumArtURI was read, the first JPEG_TN or PNG_TN
                // resource (compared case-insensitively) supplies the URL. Once it is set,
                // AlbumArtURL is no longer null, so later thumbnails are ignored.
                if (_ItemProperties != null && _ItemProperties.AlbumArtURL == null && 
                    protInfoRT.Profile != null
                    )
                {
                    if (string.Compare(protInfoRT.Profile, "JPEG_TN", StringComparison.OrdinalIgnoreCase) == 0 ||
                        string.Compare(protInfoRT.Profile, "PNG_TN", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        _ItemProperties.AlbumArtURL = mediaResource.URI;
                    }
                }
            }
        }

        /// <summary>
        /// Properties are read before resources, because InitMediaResource reads the AlbumArtURL
        /// that InitProperties sets.
        /// </summary>
        public DlnaMediaItemRT(CpMediaItem item)
        {
            InitProperties(item);
            InitMediaResource(item);
            _MediaObject = item;
        }

        /// <summary>
        /// Containers have no resources, so Resource, ProtocolInfo and Resources all return null
        /// for them.
        /// </summary>
        public DlnaMediaItemRT(CpMediaContainer container)
        {
            InitProperties(container);
            _MediaObject = container;
        }

        /// <summary>
        /// Exposes the wrapped library object to code in this assembly.
        /// </summary>
        internal IUPnPMedia MediaObject
        {
            get
            {
                return _MediaObject;
            }
        }

        public DlnaMediaItemBasicPropertiesRT GetMediaItemBasicProperties()
        {
            return _BasicProperties;
        }

        public DlnaMediaItemBasicPropertiesRT BasicProperties
        {
            get
            {
                return _BasicProperties;
            }
        }

        public DlnaMediaItemPropertiesRT GetMediaItemProperties()
        {
            return _ItemProperties;
        }

        public DlnaMediaItemPropertiesRT Properties
        {
            get
            {
                return _ItemProperties;
            }
        }

        public DlnaMediaItemAribPropertiesRT AribProperties
        {
            get
            {
                return _AribProperties;
            }
        }

        public DlnaMediaResourceRT GetMediaItemResource()
        {
            return Resource;
        }

        /// <summary>
        /// Returns the first resource that is not a thumbnail. For [JPEG_TN, JPEG_LRG] it returns
        /// the JPEG_LRG entry, and when every resource is a thumbnail, as in [PNG_TN], it returns
        /// the first one.
        /// </summary>
        public DlnaMediaResourceRT Resource
        {
            get
            {
                if (_MediaResources == null || _MediaResources.Length == 0)
                {
                    return null;
                }
                foreach (DlnaMediaResourceRT res in _MediaResources)
                {
                    if (res.ProtocolInfo != null &&
                        res.ProtocolInfo.Profile != null &&
                        (string.Compare(res.ProtocolInfo.Profile, "JPEG_TN", StringComparison.OrdinalIgnoreCase) == 0 ||
                         string.Compare(res.ProtocolInfo.Profile, "PNG_TN", StringComparison.OrdinalIgnoreCase) == 0))
                    {
                        continue;
                    }
                    return res;
                }
                return _MediaResources[0];
            }
        }

        public DlnaProtocolInfoRT GetMediaItemProtocolInfo()
        {
            return ProtocolInfo;
        }

        /// <summary>
        /// Protocol info of the resource chosen by Resource, or null when there is none.
        /// </summary>
        public DlnaProtocolInfoRT ProtocolInfo
        {
            get
            {
                var res = Resource;
                if (res == null)
                    return null;
                return res.ProtocolInfo;
            }
        }

        public DlnaMediaResourceRT[] Resources
        {
            get
            {
                return this._MediaResources;
            }
        }
    }
}
