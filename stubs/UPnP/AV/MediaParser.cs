// Plain stand-in (see README, stubs): the native media-file parser (container, codecs, ID3/EXIF tags) that
// no registry serves. It reads only what .NET can tell without decoding: the file's size and date, and its
// type and MIME type by extension. Streams are not parsed, so it reports no tracks and unknown codecs,
// and callers fall back to the profile they take from the MIME type.
using System;
using System.Collections.Generic;
using System.IO;
using Windows.Storage;

namespace MediaParser
{
    public enum EFileType { FILE_TYPE_UNKNOWN, FILE_TYPE_IMAGE_ONLY, FILE_TYPE_AUDIO_ONLY, FILE_TYPE_VIDEO_ONLY }
    public enum EFileFormat { FORMAT_UNKNOWN, FORMAT_MPG, FORMAT_MPG_ES, FORMAT_TS, FORMAT_TS_BD }
    public enum EAudioCodec { ACODEC_UNKNOWN, ACODEC_AAC, ACODEC_AC3 }
    public enum EVideoCodec { VCODEC_UNKNOWN, VCODEC_MPEG1 }

    public sealed partial class CMediaParser
    {
        private FileInfo _File;
        private string _Ext = "";

        private static readonly Dictionary<string, string> _Mime = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            { ".jpg", "image/jpeg" }, { ".jpeg", "image/jpeg" }, { ".png", "image/png" }, { ".gif", "image/gif" }, { ".bmp", "image/bmp" },
            { ".mp3", "audio/mpeg" }, { ".wma", "audio/x-ms-wma" }, { ".wav", "audio/wav" }, { ".m4a", "audio/mp4" }, { ".aac", "audio/aac" },
            { ".mpg", "video/mpeg" }, { ".mpeg", "video/mpeg" }, { ".m2v", "video/mpeg" }, { ".mpv", "video/mpeg" },
            { ".ts", "video/vnd.dlna.mpeg-tts" }, { ".m2ts", "video/vnd.dlna.mpeg-tts" }, { ".mts", "video/vnd.dlna.mpeg-tts" },
            { ".mp4", "video/mp4" }, { ".wmv", "video/x-ms-wmv" }, { ".avi", "video/avi" },
        };

        /// <summary>0 when the file exists and can be read, else -1.</summary>
        public int Open(StorageFile f)
        {
            Close();
            try
            {
                FileInfo fi = new FileInfo(f.Path);
                if (!fi.Exists) return -1;
                _File = fi;
                _Ext = fi.Extension;
                return 0;
            }
            catch (Exception)
            {
                return -1;
            }
        }

        public void Close()
        {
            _File = null;
            _Ext = "";
        }

        public EFileType GetFileType()
        {
            string mime = GetMetaDataMimeType();
            if (mime.StartsWith("image/")) return EFileType.FILE_TYPE_IMAGE_ONLY;
            if (mime.StartsWith("audio/")) return EFileType.FILE_TYPE_AUDIO_ONLY;
            if (mime.StartsWith("video/")) return EFileType.FILE_TYPE_VIDEO_ONLY;
            return EFileType.FILE_TYPE_UNKNOWN;
        }

        public EFileFormat GetFileFormat()
        {
            switch (_Ext.ToLowerInvariant())
            {
                case ".mpg": case ".mpeg": return EFileFormat.FORMAT_MPG;
                case ".m2v": case ".mpv": return EFileFormat.FORMAT_MPG_ES;
                case ".ts": return EFileFormat.FORMAT_TS;
                case ".m2ts": case ".mts": return EFileFormat.FORMAT_TS_BD;
                default: return EFileFormat.FORMAT_UNKNOWN;
            }
        }

        public string GetMetaDataMimeType()
        {
            string mime;
            return _Mime.TryGetValue(_Ext, out mime) ? mime : "";
        }

        public string GetMetaDataTitle() { return _File == null ? "" : Path.GetFileNameWithoutExtension(_File.Name); }
        public string GetMetaDataGenre() { return ""; }
        public string GetMetaDataAlbum() { return ""; }
        public string GetMetaDataAuthor() { return ""; }
        public uint GetMetaDataYear() { return 0; }
        public ulong GetFileSize() { return _File == null ? 0 : (ulong)_File.Length; }
        public uint GetFileDuration() { return 0; }
        /// <summary>The file's last write time, as a UTC file time.</summary>
        public ulong GetImageDate() { return _File == null ? 0 : (ulong)_File.LastWriteTimeUtc.ToFileTimeUtc(); }
        public uint GetImageColorDepth() { return 0; }
        public uint GetImageWidth() { return 0; }
        public uint GetImageHeight() { return 0; }
        public int GetVideoTrackNum() { return 0; }
        public uint GetVideoWidth(int track) { return 0; }
        public uint GetVideoHeight(int track) { return 0; }
        public uint GetVideoBitrate(int track) { return 0; }
        public uint GetAudioBitrate(int track) { return 0; }
        public uint GetAudioSampleRate(int track) { return 0; }
        public EAudioCodec GetAudioCodec(int track) { return EAudioCodec.ACODEC_UNKNOWN; }
        public EVideoCodec GetVideoCodec(int track) { return EVideoCodec.VCODEC_UNKNOWN; }
        /// <summary>1 when the transport stream packets carry valid time stamps; not known here.</summary>
        public int IsTimeStampValid() { return 0; }
    }
}
