// Plain stand-in (see README, stubs): the media transcoder of Gallaria.DLNAWinRT, a native engine that no
// registry serves. It offers no transcoded resources, and a transcoding request fails to start, so a
// renderer is only given the original file.
using System;
using System.Collections.Generic;
using System.IO;
using OpenSource.UPnP.AV.CdsMetadata;
using Windows.Storage;

namespace Gallaria.DLNAWinRT.Transcoder
{
    /// <summary>What to transcode: the file and its resource, the wanted resource and an optional time range.</summary>
    internal sealed class DlnaTranscoderParamRT
    {
        public StorageFile InFile;
        public MediaResource inResource;
        public MediaResource OutResource;
        public TimeSpan TimeStart;
        public TimeSpan TimeEnd;
    }

    internal sealed class DlnaTranscoderEngineRT : IDisposable
    {
        /// <summary>The resources this engine could make of the file: none.</summary>
        public void GetTranscoderMediaResources(StorageFile file, MediaResource source, out List<MediaResource> resources)
        {
            resources = new List<MediaResource>();
        }

        public DlnaTranscoderInterfaceRT CreateTranscoderInterface(DlnaTranscoderParamRT param)
        {
            return new DlnaTranscoderInterfaceRT(param);
        }

        public void Dispose() { }
    }

    /// <summary>One transcoding job; it never starts.</summary>
    internal sealed class DlnaTranscoderInterfaceRT : IDisposable
    {
        public DlnaTranscoderInterfaceRT(DlnaTranscoderParamRT param) { }

        public bool Start() { return false; }

        public void Stop() { }

        public Stream GetTranscodedStream() { return null; }

        public void Dispose() { }
    }
}
