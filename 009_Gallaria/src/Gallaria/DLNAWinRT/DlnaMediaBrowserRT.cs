/*
 * Wraps a UPnP content directory client for one media server device as awaitable Windows Runtime
 * operations. The constructor subscribes to the server's events and Dispose unsubscribes, so a
 * browser should be disposed once callers are done with it. Each query starts a callback-based
 * request and completes a TaskCompletionSource from inside the callback. Child listings go through
 * the private GetMediaItems helper, which GetMediaItemsAsync calls repeatedly to page through
 * large containers. Deletes and upload address lookup are also exposed, and results are turned
 * into DlnaMediaItemRT objects.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Windows.Foundation;

using OpenSource.UPnP;
using OpenSource.UPnP.AV;
using OpenSource.UPnP.AV.MediaServer.CP;
using OpenSource.UPnP.AV.CdsMetadata;
using OpenSource.Utilities;

namespace Gallaria.DLNAWinRT
{
    /// <summary>
    /// DlnaMediaBrowserRT provides the API to access resource exposing as MSCP
    /// </summary>
    internal class DlnaMediaBrowserRT : IDlnaMediaBrowserRT, IDisposable
    {
        /// <summary>
        /// Holds the values delivered to a browse or search callback so the awaiting code can read
        /// them after the callback returns. Any UPnP error is stored here rather than thrown, so
        /// the caller decides how to react to it.
        /// </summary>
        private class BrowseSearchResult {
            public IUPnPMedia[] Children = null;
            public int NumberReturned = 0;
            public int TotalMatches = 0;
            public int UpdateID = 0;
            public UPnPInvokeException error = null;
        }

        /// <summary>
        /// Device wrapper this browser was built from; the media server client below is taken from
        /// it.
        /// </summary>
        private DlnaDeviceRT dlnaDeviceRT = null;
        private  CpMediaServer MediaServer = null;

        /// <summary>
        /// Constructs a Media Brwoser on a MSCP that the client will use to 
        /// discover the resources
        /// </summary>
        /// <param name="dlnaDeviceRT">Device RT of the MSCP</param>
        public DlnaMediaBrowserRT(DlnaDeviceRT dlnaDeviceRT)
        {
            this.dlnaDeviceRT = dlnaDeviceRT;
            this.MediaServer = dlnaDeviceRT.MediaServer;
            // Subscribes once per browser instance; Dispose undoes this with UnSubcribe.
            this.MediaServer.Subcribe();
        }

        /// <summary>
        /// Runs Dispose during finalization so the subscription is released even if Dispose was not
        /// called explicitly.
        /// </summary>
        ~DlnaMediaBrowserRT()
        {
            this.Dispose();
        }

        /// <summary>
        /// Clears the state of a MediaBrowser
        /// </summary>
        public void Dispose()
        {
            // Exceptions from unsubscribing are swallowed, so Dispose can run from the finalizer
            // or run more than once without throwing.
            try
            {
                MediaServer.UnSubcribe();
            }
            catch (Exception)
            {
            }

        }

        public IAsyncOperation<string> GetSearchCapabilitiesAsync()
        {
            TaskCompletionSource<string> tcs = new TaskCompletionSource<string>();
            try
            {
                // The result comes back through this callback, not from the request call itself;
                // the returned operation completes only when the server answers.
                MediaServer.RequestGetSearchCapabilities(null, delegate(CpContentDirectory sender, string SearchCaps, UPnPInvokeException e, object _Tag)
                {
                    tcs.SetResult(SearchCaps);
                }
                );
            }
            catch (Exception exc)
            {
                // A failure while sending the request faults the operation immediately, because no
                // callback will follow.
                tcs.TrySetException(exc);
            }
            return tcs.Task.AsAsyncOperation();
        }

        public IAsyncOperation<string> GetSortCapabilitiesAsync()
        {
            TaskCompletionSource<string> tcs = new TaskCompletionSource<string>();
            try
            {
                MediaServer.RequestGetSortCapabilities(null, delegate(CpContentDirectory sender, string SortCaps, UPnPInvokeException e, object _Tag)
                {
                    // Converts a UPnP fault into DlnaUPnPInvokeException, using the server's own
                    // error code and description when they are present. If they are absent, it
                    // uses fixed code 9000 with the exception message.
                    if (e != null)
                    {
                        if (e.UPNP != null)
                        {
                            tcs.SetException(new DlnaUPnPInvokeException(e.UPNP.ErrorCode, e.UPNP.ErrorDescription));
                        }
                        else
                        {
                            tcs.SetException(new DlnaUPnPInvokeException(9000, e.Message));
                        }
                    }
                    else
                    {
                        tcs.SetResult(SortCaps);
                    }
                    return;
                }
                );
            }
            catch (Exception exc)
            {
                tcs.TrySetException(exc);
            }
            return tcs.Task.AsAsyncOperation();
        }

        public IAsyncOperation<IDlnaMediaItemRT> GetMediaItemAsync(string inObjID)
        {
            TaskCompletionSource<IDlnaMediaItemRT> tcs = new TaskCompletionSource<IDlnaMediaItemRT>();
            try
            {
                // BROWSEMETADATA with filter "*" and a start index and count of 0 asks for the
                // metadata of the object itself rather than its children.
                MediaServer.RequestBrowse(inObjID, Enum_A_ARG_TYPE_BrowseFlag.BROWSEMETADATA, "*", 0, 0, "", null, delegate(CpMediaServer server, UPnPInvokeException e, System.Exception parseError, Object _Tag, IUPnPMedia[] Result, uint NumberReturned, uint TotalMatches, uint UpdateID)
                {
                    try
                    {
                        // Only the first returned object is used. Items and containers are wrapped
                        // through different constructors because only items carry resources.
                        if (Result != null && Result.Length > 0)
                        {
                            CpMediaItem itemInfo = Result[0] as CpMediaItem;
                            CpMediaContainer item = Result[0] as CpMediaContainer;

                            if (itemInfo != null)
                            {
                                tcs.SetResult(new DlnaMediaItemRT(itemInfo));
                            }
                            else if (item != null)
                            {
                                tcs.SetResult(new DlnaMediaItemRT(item));
                            }
                        }
                        else if (e != null)
                        {
                            if (e.UPNP != null)
                            {
                                tcs.SetException(new DlnaUPnPInvokeException(e.UPNP.ErrorCode, e.UPNP.ErrorDescription));
                            }
                            else
                            {
                                tcs.SetException(new DlnaUPnPInvokeException(9000, e.Message));
                            }
                        }
                        else
                        {
                            // No result and no error completes the operation with null rather than
                            // faulting it.
                            tcs.SetResult(null);
                        }
                    }
                    catch (Exception exc)
                    {
                        tcs.TrySetException(exc);
                    }
                    return;
                }
                );
            }
            catch (Exception exc)
            {
                tcs.TrySetException(exc);
            }
            return tcs.Task.AsAsyncOperation();
        }

        public IAsyncAction DeleteObject(string inObjID)
        {
            EventLogger.Log("DlnaMediaBrowserRT.DeleteObject:");
            // The delete request runs on the thread pool. The action completes when
            // RequestDeleteObject returns; the shown code does not wait for a server reply.
            return System.Runtime.InteropServices.WindowsRuntime.AsyncInfo.Run(token =>
                Task.Run(() =>
                {
                    MediaServer.RequestDeleteObject(inObjID);
                })
            );
        }

        public IAsyncAction DeleteObjects(string[] inObjIDs)
        {
            EventLogger.Log("DlnaMediaBrowserRT.DeleteObjects:");
            // Joins the IDs with commas so a single request deletes them all, for example
            // ["a","b","c"] becomes "a,b,c".
            string IDs = "";
            for (int i = 0; i < inObjIDs.Length; i++)
            {
                if (i == 0)
                {
                    IDs = inObjIDs[0];
                }
                else
                {
                    IDs = IDs + "," + inObjIDs[i];
                }
            }
            return System.Runtime.InteropServices.WindowsRuntime.AsyncInfo.Run(token =>
                Task.Run(() =>
                {
                    MediaServer.RequestDeleteObject(IDs);
                })
            );
        }

        /// <summary>
        /// Returns the device's "/upload" address, built from the host and port of its description
        /// URL, when uploadPath matches one of the listed folder IDs or prefixes. Otherwise it
        /// returns null.
        /// </summary>
        public async Task<Uri> GetUploadUri(String uploadPath, bool bios = false) {
            string cameraFolderID = "";
            // The camera folder ID is fetched only when bios is true, because only that branch
            // compares against it.
            if(bios){
                cameraFolderID = await DlnaCameraServiceRT.dlnaCameraServiceRT.GetCameraFolderID();
            }
            // When bios is true, paths that start with "15@ios2" or "D@ios0" also qualify, but
            // only when their last '/' segment equals the last segment of the camera folder ID.
            if (uploadPath.StartsWith("Folders") || 
                uploadPath.Equals("20") || 
                (bios && 
                    (uploadPath.Equals("30") || 
                     ((uploadPath.StartsWith("15@ios2") || uploadPath.StartsWith("D@ios0")) && 
                      uploadPath.Split('/').Last() == cameraFolderID.Split('/').Last())))) {
                Uri deviceRoot = new Uri(MediaServer.device.LocationURL);
                return new Uri("http://" + deviceRoot.Host + ":" + deviceRoot.Port + "/upload");
            }
            return null;
        }

        /// <summary>
        /// Runs a single Search or BrowseDirectChildren request and returns its raw page. Unsigned
        /// counts from the callback are cast to int for the paging arithmetic in
        /// GetMediaItemsAsync.
        /// </summary>
        private Task<BrowseSearchResult> GetMediaItems(System.Threading.CancellationToken token, string inObjID, int inStartIndex, int inRequestCount, string inSearch, string inFilter, string inSortCriteria) {
            TaskCompletionSource<BrowseSearchResult> tcs = new TaskCompletionSource<BrowseSearchResult>();
            // A null or empty filter becomes "*", so every property is requested.
            if (inFilter == null || inFilter.Length == 0) inFilter = "*";
            
            // A non-empty search expression selects a search rooted at inObjID; otherwise the
            // direct children of inObjID are listed.
            if (inSearch != null && inSearch.Length > 0)
            {
                MediaServer.RequestSearch(inObjID, inSearch, inFilter, (uint)inStartIndex, (uint)inRequestCount, inSortCriteria, null, delegate(CpMediaServer server, UPnPInvokeException e, System.Exception parseError, Object _Tag, IUPnPMedia[] Result, uint NumberReturned, uint TotalMatches, uint UpdateID)
                {
                    BrowseSearchResult searchResult = new BrowseSearchResult();
                    searchResult.Children = Result;
                    searchResult.NumberReturned = (int)NumberReturned;
                    searchResult.TotalMatches = (int)TotalMatches;
                    searchResult.UpdateID = (int)UpdateID;
                    searchResult.error = e;
                    tcs.SetResult(searchResult);
                });
            }
            else
            {
                MediaServer.RequestBrowse(inObjID, Enum_A_ARG_TYPE_BrowseFlag.BROWSEDIRECTCHILDREN, inFilter, (uint)inStartIndex, (uint)inRequestCount, inSortCriteria, null, delegate(CpMediaServer server, UPnPInvokeException e, System.Exception parseError, Object _Tag, IUPnPMedia[] Result, uint NumberReturned, uint TotalMatches, uint UpdateID)
                {
                    BrowseSearchResult searchResult = new BrowseSearchResult();
                    searchResult.Children = Result;
                    searchResult.NumberReturned = (int)NumberReturned;
                    searchResult.TotalMatches = (int)TotalMatches;
                    searchResult.UpdateID = (int)UpdateID;
                    searchResult.error = e;
                    tcs.SetResult(searchResult);
                });
            }
            return tcs.Task;
        }

        /// <summary>
        /// Returns the children, or the search matches, of inObjID as a flat list. If the server
        /// returns fewer than requested, it keeps fetching further pages. A request count of 0 or
        /// less means all matches.
        /// </summary>
        public IAsyncOperation<IList<IDlnaMediaItemRT>> GetMediaItemsAsync(string inObjID, int inStartIndex, int inRequestCount, string inSearch, string inFilter, string inSortCriteria, bool inRefreshCache)
        {
            return System.Runtime.InteropServices.WindowsRuntime.AsyncInfo.Run(token =>
                Task.Run(async () => {
                    IList<IDlnaMediaItemRT> children = new List<IDlnaMediaItemRT>();
                    var browseSearchResult = await GetMediaItems(token, inObjID, inStartIndex, inRequestCount, inSearch, inFilter, inSortCriteria);

                    // Wraps each returned object and skips any that is neither an item nor a
                    // container.
                    if (browseSearchResult != null && browseSearchResult.Children != null && browseSearchResult.NumberReturned > 0)
                    {
                        foreach (IUPnPMedia iteminfo in browseSearchResult.Children)
                        {
                            CpMediaItem itemInfo = iteminfo as CpMediaItem;
                            CpMediaContainer item = iteminfo as CpMediaContainer;

                            if (itemInfo != null)
                            {
                                children.Add(new DlnaMediaItemRT(itemInfo));
                            }
                            else if (item != null)
                            {
                                children.Add(new DlnaMediaItemRT(item));
                            }
                        }
                        // Fetches more only when the server reported more matches than it returned
                        // and the caller still wants more.
                        if (browseSearchResult.TotalMatches > 0 && browseSearchResult.TotalMatches > browseSearchResult.NumberReturned && (browseSearchResult.NumberReturned < inRequestCount || inRequestCount <= 0))
                        {
                            // Get all children in the container
                            // Adding a TOP LIMIT of 30 per request
                            if (inRequestCount <= 0)
                            {
                                // Worked example: TotalMatches 100, NumberReturned 20 and a
                                // request count of 0 leave 80 to fetch, starting at index 20.
                                inRequestCount = browseSearchResult.TotalMatches - browseSearchResult.NumberReturned;
                            }
                            else
                            {
                                // With a request count of 50 and the same totals, min(50,100)
                                // minus 20 leaves 30 to fetch.
                                inRequestCount = Math.Min(inRequestCount, browseSearchResult.TotalMatches) - browseSearchResult.NumberReturned;
                            }
                            inStartIndex += browseSearchResult.NumberReturned;
                            while (inRequestCount > 0)
                            {
                                // Each follow-up request asks for at most 30 objects. The 80
                                // remaining in the earlier example are fetched as 30, 30 and 20.
                                BrowseSearchResult tempResult = await GetMediaItems(token, inObjID, inStartIndex, Math.Min(30, inRequestCount), inSearch, inFilter, inSortCriteria);
                                if (tempResult != null && tempResult.Children != null && tempResult.NumberReturned > 0)
                                {
                                    foreach (IUPnPMedia iteminfo in tempResult.Children)
                                    {
                                        CpMediaItem itemInfo = iteminfo as CpMediaItem;
                                        CpMediaContainer item = iteminfo as CpMediaContainer;

                                        if (itemInfo != null)
                                        {
                                            children.Add(new DlnaMediaItemRT(itemInfo));
                                        }
                                        else if (item != null)
                                        {
                                            children.Add(new DlnaMediaItemRT(item));
                                        }
                                    }
                                    inRequestCount -= tempResult.NumberReturned;
                                    inStartIndex += tempResult.NumberReturned;
                                }
                                else
                                {
                                    // An empty or failed page stops paging, and the items gathered
                                    // so far are returned.
                                    break;
                                }
                            }
                        }
                    }
                    else if (browseSearchResult != null && browseSearchResult.error != null)
                    {
                        if (browseSearchResult.error.UPNP != null)
                        {
                            throw new DlnaUPnPInvokeException(browseSearchResult.error.UPNP.ErrorCode, browseSearchResult.error.UPNP.ErrorDescription);
                        }
                        else
                        {
                            throw new DlnaUPnPInvokeException(9000, browseSearchResult.error.Message);
                        }
                    }
                    return children;
                })
            );
        }
    }
}
