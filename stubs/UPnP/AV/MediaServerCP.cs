// Part of the small replacement of the UPnP stack's AV part (see README, stubs): a media server as a control
// point sees it: ContentDirectory Browse / Search / DestroyObject, the objects built from their DIDL-Lite
// results, and the discovery of media servers on the network.
using System;
using System.Collections.Generic;
using OpenSource.UPnP.AV.CdsMetadata;

namespace OpenSource.UPnP.AV.MediaServer.CP
{
    public partial class CpMediaItem : MediaItem { }

    public partial class CpMediaContainer : MediaContainer { }

    public static partial class CpMediaBuilder
    {
        /// <summary>The items and containers of a DIDL-Lite document, as CpMediaItem / CpMediaContainer.</summary>
        public static List<IUPnPMedia> BuildMediaBranches(string didl)
        {
            return DidlParser.Parse(didl, () => new CpMediaItem(), () => new CpMediaContainer());
        }
    }

    public partial class CpMediaServer
    {
        public delegate void Delegate_OnBrowseDone2(CpMediaServer server, UPnPInvokeException e, Exception parseError, object _Tag, IUPnPMedia[] Result, uint NumberReturned, uint TotalMatches, uint UpdateID);

        public readonly UPnPDevice device;
        private readonly CpContentDirectory _CDS;

        /// <summary>Throws UPnPCustomException when the device has no ContentDirectory service.</summary>
        public CpMediaServer(UPnPDevice device)
        {
            this.device = device;
            UPnPService[] cds = device.GetServices(CpContentDirectory.SERVICE_NAME);
            if (cds == null || cds.Length == 0)
                throw new UPnPCustomException(404, "No ContentDirectory service on " + device.FriendlyName);
            _CDS = new CpContentDirectory(cds[0]);
        }

        public string UDN { get { return device.UniqueDeviceName; } }

        /// <summary>Subscribes to the ContentDirectory's events.</summary>
        public void Subcribe()
        {
            _CDS._S.Subscribe((int)UPnPConstants.UPNP_SUBSCRIBE_DEFAULT_TIMEOUT, null);
        }

        public void UnSubcribe()
        {
            _CDS._S.UnSubscribe();
        }

        public void RequestGetSearchCapabilities(object Tag, CpContentDirectory.Delegate_OnResult_GetSearchCapabilities cb)
        {
            _CDS.GetSearchCapabilities(Tag, cb);
        }

        public void RequestGetSortCapabilities(object Tag, CpContentDirectory.Delegate_OnResult_GetSortCapabilities cb)
        {
            _CDS.GetSortCapabilities(Tag, cb);
        }

        public void RequestBrowse(string ObjectID, Enum_A_ARG_TYPE_BrowseFlag BrowseFlag, string Filter, uint StartingIndex, uint RequestedCount, string SortCriteria, object Tag, Delegate_OnBrowseDone2 cb)
        {
            _CDS.Browse(ObjectID, BrowseFlag, Filter, StartingIndex, RequestedCount, SortCriteria,
                (result, returned, total, updateID, e) => Done(cb, Tag, result, returned, total, updateID, e));
        }

        public void RequestSearch(string ContainerID, string SearchCriteria, string Filter, uint StartingIndex, uint RequestedCount, string SortCriteria, object Tag, Delegate_OnBrowseDone2 cb)
        {
            _CDS.Search(ContainerID, SearchCriteria, Filter, StartingIndex, RequestedCount, SortCriteria,
                (result, returned, total, updateID, e) => Done(cb, Tag, result, returned, total, updateID, e));
        }

        /// <summary>Destroys the object(s) of the given id (the server takes a comma-separated list); waits for the reply.</summary>
        public void RequestDeleteObject(string ObjectID)
        {
            _CDS.DestroyObjectSync(ObjectID);
        }

        private void Done(Delegate_OnBrowseDone2 cb, object Tag, string didl, uint returned, uint total, uint updateID, UPnPInvokeException e)
        {
            IUPnPMedia[] media = null;
            Exception parseError = null;
            if (e == null)
            {
                try
                {
                    media = string.IsNullOrEmpty(didl) ? new IUPnPMedia[0] : CpMediaBuilder.BuildMediaBranches(didl).ToArray();
                }
                catch (Exception ex)
                {
                    parseError = ex;
                }
            }
            cb(this, e, parseError, Tag, media, returned, total, updateID);
        }
    }
}
