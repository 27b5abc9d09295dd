/*
 * Extracts descriptive metadata from a StorageFile and then assigns it a DLNA profile name and
 * MIME type. ParseFile holds a lock on one shared media parser for the whole open, read and close
 * cycle. It fills a DlnaMediaMetadata with image, video or audio fields according to the detected
 * file type. Before the parser is closed, it passes that still-open parser to each registered
 * profile prober, and the first non-null DlnaProfile overrides the MIME type. The MPEG-2 prober
 * combines codec, format, resolution, bitrate and timestamp data from the parser with its own raw
 * read of the file's first bytes, then matches fixed resolution tables to return one of its
 * predefined profile instances.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using Windows.Storage;
using Windows.Foundation;
using Windows.UI.Xaml.Media.Imaging;
using OpenSource.UPnP;
using OpenSource.Utilities;

namespace Gallaria.DLNAWinRT
{
    // class to parse media files and check their properties
    // used to extract metadata (ID3, EXIF...) and detect DLNA profile
    class DlnaMediaParserRT : IDisposable
    {
        // Constructor
        public DlnaMediaParserRT()
        {
            // One parser instance is created per DlnaMediaParserRT and reused for every ParseFile
            // call, which is why ParseFile locks on it.
            mMediaParser = new MediaParser.CMediaParser();
            // Probers are tried in list order, so when more than one could match, the earlier
            // entry decides the profile.
            mProfileParser = new List<DlnaMediaParserRT_profile>();

            // list of all supported dlna profiles,
            // we use this, to get make things easier (this way we only have to add a new profile parser class to add a new profile)
            mProfileParser.Add( new DlnaMediaParserRT_mpeg2() );
        }

        // Destructor
        ~DlnaMediaParserRT()
        {
            // The finalizer only forwards to Dispose, which currently releases nothing; the parser
            // is closed per call in ParseFile instead.
            Dispose();
        }

        public void Dispose()
        {
        }

        /// <summary>
        /// Returns null when the parser cannot open the file or when any step throws; otherwise
        /// returns a metadata object whose DlnaProfile stays unset if no prober recognised the
        /// file.
        /// </summary>
        public DlnaMediaMetadata ParseFile( StorageFile file )
        {
            // MediaParser is not thread safe, and some image classes use static vars (exif)
            lock (mMediaParser)
            {
                // The finally block runs on every exit path, including the early null return after
                // a failed Open and the catch path, so Close is always called while the lock is
                // still held.
                try
                {
                    // Any non-zero result from Open is treated as failure; no fields are read in
                    // that case.
                    if (mMediaParser.Open(file) != 0)
                    {
                        return null;
                    }

                    DlnaMediaMetadata metadata = new DlnaMediaMetadata();

                    // The file type selects which getter group runs below. The file format is read
                    // here but is not used again in this method; the MPEG-2 prober reads the
                    // format itself.
                    MediaParser.EFileType    fileType   = mMediaParser.GetFileType();
                    MediaParser.EFileFormat  fileFormat = mMediaParser.GetFileFormat();

                    // This MIME type comes from the parser and is only a default; a matching DLNA
                    // profile replaces it after the loop.
                    metadata.MimeType = mMediaParser.GetMetaDataMimeType();
                    metadata.Size     = mMediaParser.GetFileSize();
                    metadata.Title    = mMediaParser.GetMetaDataTitle();

                    //...Image parameters
                    if (fileType == MediaParser.EFileType.FILE_TYPE_IMAGE_ONLY)
                    {
                        // The raw date is cast to long and interpreted as a Windows FILETIME, that
                        // is, 100-nanosecond ticks since 1601-01-01 UTC, producing a UTC DateTime.
                        // A negative or out-of-range value makes FromFileTimeUtc throw, which is
                        // caught below and yields null.
                        metadata.Date         = DateTime.FromFileTimeUtc( (long)mMediaParser.GetImageDate() );
                        // The unsigned or wider parser values are narrowed with unchecked int
                        // casts, so very large values would wrap rather than throw.
                        metadata.ColorDepth   = (int)mMediaParser.GetImageColorDepth();
                        metadata.ResolutionX  = (int)mMediaParser.GetImageWidth();
                        metadata.ResolutionY  = (int)mMediaParser.GetImageHeight();
                    }
                    //...Audio/Video parameters
                    else
                    {
                        // Every file type other than image-only gets the tag-style fields,
                        // including video files.
                        metadata.Genre           = mMediaParser.GetMetaDataGenre();
                        metadata.Album           = mMediaParser.GetMetaDataAlbum();
                        metadata.Artist          = mMediaParser.GetMetaDataAuthor();
                        // The year is turned into a string by concatenation, so a year the parser
                        // reports as 0 becomes the text "0", not an empty string.
                        metadata.Year            = "" + mMediaParser.GetMetaDataYear();
                        // Duration is stored in whatever unit the parser reports, narrowed to int.
                        metadata.Duration        = (int)mMediaParser.GetFileDuration();

                        // Unknown file types are treated as video. Any other non-image type takes
                        // the audio branch below, and all reads use stream index 0.
                        if ((fileType == MediaParser.EFileType.FILE_TYPE_VIDEO_ONLY) ||
                            (fileType == MediaParser.EFileType.FILE_TYPE_UNKNOWN))
                        {
                            //...Video stream parameters
                            metadata.ResolutionX     = (int)mMediaParser.GetVideoWidth(0);
                            // Only the first video stream is read; files with several video tracks
                            // report stream 0 only.
                            metadata.ResolutionY     = (int)mMediaParser.GetVideoHeight(0);
                            metadata.BitRate         = (int)mMediaParser.GetVideoBitrate(0);
                        }
                        else
                        {
                            //...Audio stream parameters
                            metadata.BitRate         = (int)mMediaParser.GetAudioBitrate(0);
                            // Audio files get bitrate and sample rate but no resolution, so
                            // ResolutionX and ResolutionY keep their defaults.
                            metadata.SampleFrequency = (int)mMediaParser.GetAudioSampleRate(0);
                        }
                    }

                    // detect DLNA profile and mime type
                    foreach (DlnaMediaParserRT_profile profileParser in mProfileParser)
                    {
                        // Probe runs while the parser still has the file open, because it queries
                        // codec, track and timestamp data from the same parser instance.
                        DlnaProfile profile = profileParser.Probe( mMediaParser, file );

                        // found profile
                        if (profile != null)
                        {
                            // A found profile overrides the parser's MIME type, for example
                            // video/vnd.dlna.mpeg-tts for a timestamped transport stream.
                            metadata.MimeType = profile.mMimeType;
                            metadata.DlnaProfile = profile.mDlnaProfile;
                            // Stops at the first prober that returns a profile, so later probers
                            // are never consulted for this file.
                            break;
                        }
                    }

                    return metadata;
                }
                catch (Exception ex)
                {
                    // Any exception from the parser, from a prober or from the date conversion is
                    // logged and turned into a null result, so callers cannot tell a parse failure
                    // from an unopenable file.
                    EventLogger.Log(ex);
                    return null;
                }
                finally
                {
                    mMediaParser.Close();
                }
            }
        }

        /// <summary>
        /// Shared native parser, also used as the lock object, so only one file is open through
        /// this instance at a time.
        /// </summary>
        private MediaParser.CMediaParser mMediaParser;
        /// <summary>
        /// Registered DLNA profile probers, filled once in the constructor.
        /// </summary>
        private List<DlnaMediaParserRT_profile> mProfileParser;
    }

    /// <summary>
    /// Recognises MPEG-1, MPEG-2 program and elementary streams and MPEG-2 transport streams, and
    /// maps them to DLNA profile names by container kind, resolution, audio codec and bitrate, and
    /// timestamp presence.
    /// </summary>
    class DlnaMediaParserRT_mpeg2 : DlnaMediaParserRT_profile
    {
        /// <summary>
        /// Packet stride used for the third sync test in GetMpegContainerType.
        /// </summary>
        const int TS_DLNA_JP_PACKET_SIZE = 204;
        /// <summary>
        /// A 188-byte transport packet plus a 4-byte timestamp field, which is why the timestamp
        /// bytes are read 4 bytes before the next sync byte.
        /// </summary>
        const int TS_DLNA_PACKET_SIZE = 192;
        const int TS_PACKET_SIZE = 188;
        /// <summary>
        /// Sets both the scan range for the first sync byte and, doubled to 408, the number of
        /// bytes loaded, so that index i + 204 stays below 408 for every i up to 203 when the
        /// buffer is full length.
        /// </summary>
        const int TS_MAX_PACKET_SIZE = 204;
        const int TS_TIMESTAMP_SIZE = 4;
        /// <summary>
        /// The first sync byte's offset is compared with this value to choose between the Japanese
        /// and the regular timestamped container types.
        /// </summary>
        const int TS_CONTENT_PACKET_HEADER_SIZE = 14;
        const byte MPEG_TS_SYNC_CODE = 0x47;
        /// <summary>
        /// The fourth byte of a 00 00 01 start code; when it equals this value the stream is
        /// treated as a program stream, otherwise as an elementary stream.
        /// </summary>
        const byte MPEG_PACK_HEADER = 0xBA;

        public const String MIME_VIDEO_MPEG = "video/mpeg";
        /// <summary>
        /// MIME type for the DLNA timestamped transport profiles. The ISO variants, program streams
        /// and elementary streams use video/mpeg instead.
        /// </summary>
        public const String MIME_VIDEO_MPEG_TS = "video/vnd.dlna.mpeg-tts";

        // check mpeg2 container type
        private DlnaMediaContainerType GetMpegContainerType(StorageFile tsFile)
        {
            // Reads the file's first bytes independently of the media parser and classifies the
            // container by looking for a 0x47 sync byte that repeats one packet length later.
            // Packet lengths of 188, 192 and 204 are tried in that order, and 192- and 204-byte
            // packets are then split by whether their timestamp bytes are all zero.
            byte[] byBuf = OpenSource.UPnP.Utils.LoadFileBuffer(tsFile, TS_MAX_PACKET_SIZE * 2);

            if (byBuf == null)
            {
                // With no bytes to inspect, the container kind is unknown.
                return DlnaMediaContainerType.CT_UNKNOWN;
            }

            // check for MPEG-TS
            for (int i = 0; i < TS_MAX_PACKET_SIZE; i++)
            {
                // Each offset holding 0x47 is only a candidate; if none of its partner offsets
                // also holds 0x47, scanning continues at the next byte.
                if (byBuf[i] == MPEG_TS_SYNC_CODE)
                {
                    // The 188-byte test comes first, so a buffer that has sync bytes at both i +
                    // 188 and i + 192 is classified as a plain ISO transport stream.
                    if (byBuf[i + TS_PACKET_SIZE] == MPEG_TS_SYNC_CODE)
                    {
                        return DlnaMediaContainerType.CT_MPEG_TS_ISO;
                    }
                    else if (byBuf[i + TS_DLNA_PACKET_SIZE] == MPEG_TS_SYNC_CODE)
                    {
                        // check whether the file has timestamps for each content packet
                        if (i >= TS_CONTENT_PACKET_HEADER_SIZE)
                        {
                            // Sync bytes found 192 apart with the first at offset 14 or later
                            // select the Japanese variants. For example, with i = 20, bytes 208
                            // through 211 are compared with four zeros.
                            byte[] str1 = new byte[] { 0, 0, 0, 0 };
                            // These are the 4 bytes just before the next sync byte, at i + 188
                            // through i + 191, which is the timestamp field of the following
                            // 192-byte packet.
                            byte[] str2 = new byte[] { byBuf[i + TS_DLNA_PACKET_SIZE - TS_TIMESTAMP_SIZE], byBuf[i + TS_DLNA_PACKET_SIZE - TS_TIMESTAMP_SIZE + 1], byBuf[i + TS_DLNA_PACKET_SIZE - TS_TIMESTAMP_SIZE + 2], byBuf[i + TS_DLNA_PACKET_SIZE - TS_TIMESTAMP_SIZE + 3] };

                            // A structural comparison is used because the two arrays are separate
                            // objects, and element-wise equality is what is being tested.
                            if (StructuralComparisons.StructuralEqualityComparer.Equals(str1, str2))
                            {
                                // All-zero timestamp bytes give the plain type; any non-zero byte
                                // gives the _T type.
                                return DlnaMediaContainerType.CT_MPEG_TS_JP;
                            }
                            else
                            {
                                return DlnaMediaContainerType.CT_MPEG_TS_JP_T;
                            }
                        }
                        else
                        {
                            byte[] str1 = new byte[] { 0, 0, 0, 0 };
                            byte[] str2 = new byte[] { byBuf[i + TS_DLNA_PACKET_SIZE - TS_TIMESTAMP_SIZE], byBuf[i + TS_DLNA_PACKET_SIZE - TS_TIMESTAMP_SIZE + 1], byBuf[i + TS_DLNA_PACKET_SIZE - TS_TIMESTAMP_SIZE + 2], byBuf[i + TS_DLNA_PACKET_SIZE - TS_TIMESTAMP_SIZE + 3] };

                            if (StructuralComparisons.StructuralEqualityComparer.Equals(str1, str2))
                            {
                                // With the first sync byte before offset 14, all-zero timestamp
                                // bytes mean CT_MPEG_TS and anything else means CT_MPEG_TS_T.
                                return DlnaMediaContainerType.CT_MPEG_TS;
                            }
                            else
                            {
                                return DlnaMediaContainerType.CT_MPEG_TS_T;
                            }
                        }
                    }
                    else if (byBuf[i + TS_DLNA_JP_PACKET_SIZE] == MPEG_TS_SYNC_CODE)
                    {
                        // For 204-byte packets the Japanese types are returned whatever the sync
                        // offset. The 4 bytes checked are at i + 200 through i + 203.
                        byte[] str1 = new byte[] { 0, 0, 0, 0 };
                        byte[] str2 = new byte[] { byBuf[i + TS_DLNA_JP_PACKET_SIZE - TS_TIMESTAMP_SIZE], byBuf[i + TS_DLNA_JP_PACKET_SIZE - TS_TIMESTAMP_SIZE + 1], byBuf[i + TS_DLNA_JP_PACKET_SIZE - TS_TIMESTAMP_SIZE + 2], byBuf[i + TS_DLNA_JP_PACKET_SIZE - TS_TIMESTAMP_SIZE + 3] };

                        if (StructuralComparisons.StructuralEqualityComparer.Equals(str1, str2))
                        {
                            return DlnaMediaContainerType.CT_MPEG_TS_JP;
                        }
                        else
                        {
                            return DlnaMediaContainerType.CT_MPEG_TS_JP_T;
                        }
                    }
                }
            }

            // check for MPEG-1 and MPEG2
            if ((byBuf[0] == 0) && (byBuf[1] == 0) && (byBuf[2] == 1))
            {
                // Only reached when the scan found no repeating sync byte, and only the first four
                // bytes of the file are checked for a 00 00 01 start code.
                if (byBuf[3] != MPEG_PACK_HEADER)
                {
                    return DlnaMediaContainerType.CT_MPEG_ES;
                }
                else
                {
                    return DlnaMediaContainerType.CT_MPEG_PS;
                }
            }
            else
            {
                // Anything that is neither a recognised transport pattern nor begins with a start
                // code is unknown.
                return DlnaMediaContainerType.CT_UNKNOWN;
            }
        }

        // check and set the correct mime type and dlna profile
        public DlnaProfile Probe(MediaParser.CMediaParser mediaParser, StorageFile inFile)
        {
            // not a "mpeg 2" file, so leaving
            if (mediaParser.GetVideoTrackNum() == 0)
            {
                // Files without any video track are rejected before the container scan, so
                // audio-only and image files never trigger the extra file read.
                return null;
            }

            // Gathers every input up front, including the raw container scan, even for program and
            // elementary streams where the container kind is not used afterwards. All stream
            // queries use track index 0.
            MediaParser.EAudioCodec audioCodec = mediaParser.GetAudioCodec(0);
            MediaParser.EVideoCodec videoCodec = mediaParser.GetVideoCodec(0);
            MediaParser.EFileFormat fileFormat = mediaParser.GetFileFormat();
            // Only a return value of exactly 1 counts as valid timestamps.
            bool isTimestamp = (mediaParser.IsTimeStampValid() == 1);
            // AC-3 audio at 448000 bit/s or more counts as X-AC3. For example, AC-3 at 448000 sets
            // it, while AC-3 at 384000 or AAC at any rate does not.
            bool isX_AC3 = ((audioCodec == MediaParser.EAudioCodec.ACODEC_AC3) && (mediaParser.GetAudioBitrate(0) >= 448000));
            DlnaMediaContainerType mpegStreamType = GetMpegContainerType(inFile);
            int width  = (int)mediaParser.GetVideoWidth(0);
            int height = (int)mediaParser.GetVideoHeight(0);

            // MPEG_PS_NTSC
            // MPEG_PS_PAL
            // MPEG_ES_NTSC
            // MPEG_ES_PAL
            // MPEG_PS_NTSC_XAC3
            // MPEG_PS_PAL_XAC3
            // MPEG_ES_NTSC_XAC3
            // MPEG_ES_PAL_XAC3
            if ((fileFormat == MediaParser.EFileFormat.FORMAT_MPG) ||
                (fileFormat == MediaParser.EFileFormat.FORMAT_MPG_ES))
            {
                // check for MPEG1
                if (videoCodec == MediaParser.EVideoCodec.VCODEC_MPEG1)
                {
                    // Any MPEG-1 video in a program or elementary stream returns the MPEG1 profile
                    // without a resolution check.
                    return mpeg1;
                }

                // check for MPEG_PS_NTSC and MPEG_ES_NTSC
                for (int i = 0; i < mpeg_ps_es_valid_streams_ntsc.GetLength(0); i++)
                {
                    // The NTSC table is searched before the PAL table, and only exact width and
                    // height matches count. For example, 352x240 matches NTSC, while 352x288 falls
                    // through to PAL.
                    if ((width == mpeg_ps_es_valid_streams_ntsc[i, 0]) && (height == mpeg_ps_es_valid_streams_ntsc[i, 1]))
                    {
                        // Within a matching resolution, X-AC3 selects the _XAC3 profile. The file
                        // format then picks the ES profile for FORMAT_MPG_ES and the PS profile
                        // for FORMAT_MPG.
                        if (isX_AC3 == true)
                        {
                            if (fileFormat == MediaParser.EFileFormat.FORMAT_MPG_ES)
                            {
                                return mpeg_es_ntsc_xac3;
                            }
                            else
                            {
                                return mpeg_ps_ntsc_xac3;
                            }
                        }
                        else
                        {
                            if (fileFormat == MediaParser.EFileFormat.FORMAT_MPG_ES)
                            {
                                return mpeg_es_ntsc;
                            }
                            else
                            {
                                return mpeg_ps_ntsc;
                            }
                        }
                    }
                }

                // check for MPEG_PS_PAL and MPEG_ES_PAL
                for (int i = 0; i < mpeg_ps_es_valid_streams_pal.GetLength(0); i++)
                {
                    // A program or elementary stream whose resolution is in neither table leaves
                    // this branch and ends at the final null return.
                    if ((width == mpeg_ps_es_valid_streams_pal[i, 0]) && (height == mpeg_ps_es_valid_streams_pal[i, 1]))
                    {
                        if (isX_AC3 == true)
                        {
                            if (fileFormat == MediaParser.EFileFormat.FORMAT_MPG_ES)
                            {
                                return mpeg_es_pal_xac3;
                            }
                            else
                            {
                                return mpeg_ps_pal_xac3;
                            }
                        }
                        else
                        {
                            if (fileFormat == MediaParser.EFileFormat.FORMAT_MPG_ES)
                            {
                                return mpeg_es_pal;
                            }
                            else
                            {
                                return mpeg_ps_pal;
                            }
                        }
                    }
                }
            }// MPEG_TS_MP_LL_AAC
             // MPEG_TS_SD_EU
             // MPEG_TS_SD_NA
             // MPEG_TS_SD_NA_XAC3
             // MPEG_TS_HD_NA
             // MPEG_TS_HD_NA_XAC3
             // MPEG_TS_JP_T
            else if (fileFormat == MediaParser.EFileFormat.FORMAT_TS ||
                     fileFormat == MediaParser.EFileFormat.FORMAT_TS_BD)
            {
                // check for MPEG_TS_MP_LL_AAC
                if ((width == 352) && (height == 288) && (audioCodec == MediaParser.EAudioCodec.ACODEC_AAC))
                {
                    // 352x288 with AAC is checked before any region table. FORMAT_TS always maps
                    // to the _ISO profile. The other accepted format, FORMAT_TS_BD, gives _T when
                    // timestamps are valid and the plain profile otherwise.
                    if (fileFormat == MediaParser.EFileFormat.FORMAT_TS)
                    {
                        return mpeg_ts_mp_ll_aac_iso;
                    }
                    else if (isTimestamp)
                    {
                        return mpeg_ts_mp_ll_aac_t;
                    }
                    else
                    {
                        return mpeg_ts_mp_ll_aac;
                    }
                }

                // check for MPEG_TS_JP
                if ((mpegStreamType == DlnaMediaContainerType.CT_MPEG_TS_JP) ||
                    (mpegStreamType == DlnaMediaContainerType.CT_MPEG_TS_JP_T))
                {

                    // check for MPEG_TS_JP_T
                    for (int i = 0; i < mpeg_ts_valid_streams_jp_t.GetLength(0); i++)
                    {
                        // Only the width and height columns are compared, so the frame-rate
                        // columns do not affect the match. Both CT_MPEG_TS_JP and CT_MPEG_TS_JP_T
                        // containers end in the same MPEG_TS_JP_T profile, and an unmatched
                        // resolution here returns null without trying the other regional tables.
                        if ((width == mpeg_ts_valid_streams_jp_t[i, 0]) && (height == mpeg_ts_valid_streams_jp_t[i, 1]))
                        {
                            return mpeg_ts_jp_t;
                        }
                    }
                }// Non-Japan MPEG TS profiles
                else
                {
                    // check for MPEG_TS_SD_EU
                    for (int i = 0; i < mpeg_ts_valid_streams_eu_sd.GetLength(0); i++)
                    {
                        // The EU table is searched first, so a 720x576 transport stream becomes an
                        // SD_EU profile before the NA tables are examined. Its format-to-suffix
                        // mapping is the same as the AAC case above.
                        if ((width == mpeg_ts_valid_streams_eu_sd[i, 0]) && (height == mpeg_ts_valid_streams_eu_sd[i, 1]))
                        {
                            if (fileFormat == MediaParser.EFileFormat.FORMAT_TS)
                            {
                                return mpeg_ts_sd_eu_iso;
                            }
                            else if (isTimestamp)
                            {
                                return mpeg_ts_sd_eu_t;
                            }
                            else
                            {
                                return mpeg_ts_sd_eu;
                            }
                        }
                    }

                    // check for MPEG_TS_SD_NA and MPEG_TS_SD_NA_XAC3
                    for (int i = 0; i < mpeg_ts_valid_streams_na_sd.GetLength(0); i++)
                    {
                        // Each NA table has several rows with the same width and height that
                        // differ only in frame rate, and those rows match identically. X-AC3 adds
                        // the _XAC3 part on top of the ISO, _T or plain choice.
                        if ((width == mpeg_ts_valid_streams_na_sd[i, 0]) && (height == mpeg_ts_valid_streams_na_sd[i, 1]))
                        {
                            if (fileFormat == MediaParser.EFileFormat.FORMAT_TS)
                            {
                                if (isX_AC3 == false)
                                {
                                    return mpeg_ts_sd_na_iso;
                                }
                                else
                                {
                                    return mpeg_ts_sd_na_xac3_iso;
                                }
                            }
                            else if (isTimestamp)
                            {
                                if (isX_AC3 == false)
                                {
                                    return mpeg_ts_sd_na_t;
                                }
                                else
                                {
                                    return mpeg_ts_sd_na_xac3_t;
                                }
                            }
                            else
                            {
                                if (isX_AC3 == false)
                                {
                                    return mpeg_ts_sd_na;
                                }
                                else
                                {
                                    return mpeg_ts_sd_na_xac3;
                                }
                            }
                        }
                    }

                    // check for MPEG_TS_HD_NA and MPEG_TS_HD_NA_XAC3
                    for (int i = 0; i < mpeg_ts_valid_streams_na_hd.GetLength(0); i++)
                    {
                        // For example, a 1920x1080 FORMAT_TS_BD file with valid timestamps and
                        // AC-3 at 640000 bit/s returns MPEG_TS_HD_NA_XAC3_T.
                        if ((width == mpeg_ts_valid_streams_na_hd[i, 0]) && (height == mpeg_ts_valid_streams_na_hd[i, 1]))
                        {
                            if (fileFormat == MediaParser.EFileFormat.FORMAT_TS)
                            {
                                if (isX_AC3 == false)
                                {
                                    return mpeg_ts_hd_na_iso;
                                }
                                else
                                {
                                    return mpeg_ts_hd_na_xac3_iso;
                                }
                            }
                            else if (isTimestamp)
                            {
                                if (isX_AC3 == false)
                                {
                                    return mpeg_ts_hd_na_t;
                                }
                                else
                                {
                                    return mpeg_ts_hd_na_xac3_t;
                                }
                            }
                            else
                            {
                                if (isX_AC3 == false)
                                {
                                    return mpeg_ts_hd_na;
                                }
                                else
                                {
                                    return mpeg_ts_hd_na_xac3;
                                }
                            }
                        }
                    }
                }
            }

            // Reached for a known format whose resolution matched no table, and for any format
            // other than MPG, MPG_ES, TS or TS_BD.
            return null;
        }

        /// <summary>
        /// Profiles are shared per-prober instances returned by reference, so every matching file
        /// receives the same DlnaProfile object.
        /// </summary>
        public DlnaProfile mpeg1 = new DlnaProfile(MIME_VIDEO_MPEG, "MPEG1");

        public DlnaProfile mpeg_ps_ntsc = new DlnaProfile(MIME_VIDEO_MPEG, "MPEG_PS_NTSC");
        public DlnaProfile mpeg_ps_ntsc_xac3 = new DlnaProfile(MIME_VIDEO_MPEG, "MPEG_PS_NTSC_XAC3");
        public DlnaProfile mpeg_ps_pal = new DlnaProfile(MIME_VIDEO_MPEG, "MPEG_PS_PAL");
        public DlnaProfile mpeg_ps_pal_xac3 = new DlnaProfile(MIME_VIDEO_MPEG, "MPEG_PS_PAL_XAC3");

        public DlnaProfile mpeg_ts_mp_ll_aac = new DlnaProfile(MIME_VIDEO_MPEG_TS, "MPEG_TS_MP_LL_AAC");
        public DlnaProfile mpeg_ts_mp_ll_aac_t = new DlnaProfile(MIME_VIDEO_MPEG_TS, "MPEG_TS_MP_LL_AAC_T");
        /// <summary>
        /// The _ISO variants pair a transport-stream profile name with the plain video/mpeg MIME
        /// type. Probe returns them for FORMAT_TS files.
        /// </summary>
        public DlnaProfile mpeg_ts_mp_ll_aac_iso = new DlnaProfile(MIME_VIDEO_MPEG, "MPEG_TS_MP_LL_AAC_ISO");

        public DlnaProfile mpeg_ts_sd_eu = new DlnaProfile(MIME_VIDEO_MPEG_TS, "MPEG_TS_SD_EU");
        public DlnaProfile mpeg_ts_sd_eu_t = new DlnaProfile(MIME_VIDEO_MPEG_TS, "MPEG_TS_SD_EU_T");
        public DlnaProfile mpeg_ts_sd_eu_iso = new DlnaProfile(MIME_VIDEO_MPEG, "MPEG_TS_SD_EU_ISO");

        public DlnaProfile mpeg_ts_sd_na = new DlnaProfile(MIME_VIDEO_MPEG_TS, "MPEG_TS_SD_NA");
        public DlnaProfile mpeg_ts_sd_na_t = new DlnaProfile(MIME_VIDEO_MPEG_TS, "MPEG_TS_SD_NA_T");
        public DlnaProfile mpeg_ts_sd_na_iso = new DlnaProfile(MIME_VIDEO_MPEG, "MPEG_TS_SD_NA_ISO");
        public DlnaProfile mpeg_ts_sd_na_xac3 = new DlnaProfile(MIME_VIDEO_MPEG_TS, "MPEG_TS_SD_NA_XAC3");
        public DlnaProfile mpeg_ts_sd_na_xac3_t = new DlnaProfile(MIME_VIDEO_MPEG_TS, "MPEG_TS_SD_NA_XAC3_T");
        public DlnaProfile mpeg_ts_sd_na_xac3_iso = new DlnaProfile(MIME_VIDEO_MPEG, "MPEG_TS_SD_NA_XAC3_ISO");

        public DlnaProfile mpeg_ts_hd_na = new DlnaProfile(MIME_VIDEO_MPEG_TS, "MPEG_TS_HD_NA");
        public DlnaProfile mpeg_ts_hd_na_t = new DlnaProfile(MIME_VIDEO_MPEG_TS, "MPEG_TS_HD_NA_T");
        public DlnaProfile mpeg_ts_hd_na_iso = new DlnaProfile(MIME_VIDEO_MPEG, "MPEG_TS_HD_NA_ISO");
        public DlnaProfile mpeg_ts_hd_na_xac3 = new DlnaProfile(MIME_VIDEO_MPEG_TS, "MPEG_TS_HD_NA_XAC3");
        public DlnaProfile mpeg_ts_hd_na_xac3_t = new DlnaProfile(MIME_VIDEO_MPEG_TS, "MPEG_TS_HD_NA_XAC3_T");
        public DlnaProfile mpeg_ts_hd_na_xac3_iso = new DlnaProfile(MIME_VIDEO_MPEG, "MPEG_TS_HD_NA_XAC3_ISO");

        public DlnaProfile mpeg_es_pal = new DlnaProfile(MIME_VIDEO_MPEG, "MPEG_ES_PAL");
        public DlnaProfile mpeg_es_ntsc = new DlnaProfile(MIME_VIDEO_MPEG, "MPEG_ES_NTSC");
        public DlnaProfile mpeg_es_pal_xac3 = new DlnaProfile(MIME_VIDEO_MPEG, "MPEG_ES_PAL_XAC3");
        public DlnaProfile mpeg_es_ntsc_xac3 = new DlnaProfile(MIME_VIDEO_MPEG, "MPEG_ES_NTSC_XAC3");

        public DlnaProfile mpeg_ts_jp_t = new DlnaProfile(MIME_VIDEO_MPEG_TS, "MPEG_TS_JP_T");
        public DlnaProfile mpeg_ts_sd_jp_mpeg1_l2_t = new DlnaProfile(MIME_VIDEO_MPEG_TS, "MPEG_TS_SD_JP_MPEG1_L2_T");

        //  *|| [width, height] ||
        private int[,] mpeg1_valid_streams = new int[,]
        {
            {352, 288},
            {352, 240}
        };

        // *|| [width,height] ||
        private int[,] mpeg_ps_es_valid_streams_ntsc = new int[,]
        {
            {720, 480},
            {704, 480},
            {544, 480},
            {480, 480},
            {352, 480},
            {352, 240}
        };

        // *|| [width,height] ||
        private int[,] mpeg_ps_es_valid_streams_pal = new int[,]
        {
            {720, 576},
            {704, 576},
            {544, 576},
            {480, 576},
            {352, 576},
            {352, 288}
        };

        // *|| [width,height,frame_rate_numerator,frame_rate_denominator] ||
        private int[,] mpeg_ts_valid_streams_eu_sd = new int[,]
        {
            {720, 576, 25, 1},
            {544, 576, 25, 1},
            {480, 576, 25, 1},
            {352, 576, 25, 1},
            {252, 288, 25, 1}
        };

        // *|| [width,height,frame_rate_numerator,frame_rate_denominator] ||
        private int[,] mpeg_ts_valid_streams_na_sd = new int[,]
        {
            {720, 480, 30, 1001},
            {704, 480, 30, 1001},
            {704, 480, 30, 1},
            {704, 480, 24, 1001},
            {704, 480, 24, 1},
            {640, 480, 30, 1001},
            {640, 480, 30, 1},
            {640, 480, 24, 1001},
            {640, 480, 24, 1},
            {544, 480, 30, 1001},
            {480, 480, 30, 1001},
            {352, 480, 30, 1001}
        };

        // *|| [width,height,frame_rate_numerator,frame_rate_denominator] ||
        private int[,] mpeg_ts_valid_streams_na_hd = new int[,]
        {
            {1920, 1080, 30, 1001},
            {1920, 1080, 30, 1},
            {1920, 1080, 24, 1001},
            {1920, 1080, 24, 1},
            {1280, 720, 30, 1001},
            {1280, 720, 30, 1},
            {1280, 720, 24, 1001},
            {1280, 720, 24, 1},
            {1440, 1080, 30, 1001},
            {1440, 1080, 30, 1},
            {1440, 1080, 24, 1001},
            {1440, 1080, 24, 1},
            {1280, 1080, 30, 1001},
            {1280, 1080, 30, 1},
            {1280, 1080, 24, 1001},
            {1280, 1080, 24, 1}
        };

        // *|| [width,height,frame_rate_numerator,frame_rate_denominator] ||
        private int[,] mpeg_ts_valid_streams_sd_jp_mpeg1_l2_t = new int[,]
        {
            {720, 480, 60, 1001},
            {544, 480, 60, 1001},
            {480, 480, 60, 1001}
        };

        // *|| [width,height,frame_rate_numerator,frame_rate_denominator] ||
        private int[,] mpeg_ts_valid_streams_jp_t = new int[,]
        {
            {1920, 1080, 60, 1001},
            {1440, 1080, 60, 1001},
            {1280, 720, 60, 1001},
            {720, 480, 60, 1001},
            {544, 480, 60, 1001},
            {480, 480, 60, 1001}
        };
    }
}
