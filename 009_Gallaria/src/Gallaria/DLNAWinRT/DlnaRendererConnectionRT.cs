/*
 * Connects the app to one DLNA media renderer and serves it the media it is asked to play.
 * Transport and rendering calls (play, stop, seek, volume, mute, play mode) go through an
 * AVConnection, and each turns the library's completion callback into a WinRT async result. The
 * connection's play-state, volume and mute notifications are raised again as this class's events.
 * To play a local StorageFile or a remote URI, a DIDL-Lite item is built and registered in three
 * tables under a numeric object ID, and its URL on a lazily started MiniWebServer is handed to the
 * renderer. When the renderer requests that URL, ReceiveSink resolves the ID and either streams
 * the file (original or transcoded resource, with DLNA header and range handling) or proxies the
 * remote URI over HttpClient. Each session keeps its HttpClient or transcoder in a per-session
 * table until it closes.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Foundation;
using Windows.Storage.Streams;
using System.Threading.Tasks;
using OpenSource.UPnP;
using OpenSource.UPnP.AV;
using OpenSource.UPnP.AV.CdsMetadata;
using OpenSource.UPnP.AV.RENDERER.CP;
using Gallaria.DLNAWinRT.Transcoder;
using System.Net.Http;
using OpenSource.Utilities;

namespace Gallaria.DLNAWinRT
{
    /// <summary>
    /// This class is the equivalent of the CP AVRenderer object, to interface with the renderer -
    /// This class represents a connection to a renderer
    /// </summary>
    internal sealed class DlnaRendererConnectionRT : IDlnaRendererConnectionRT, IDisposable
    {
        /// <summary>
        /// Result code used when a renderer call fails without a UPnP error code, or when an item's
        /// URI cannot be parsed.
        /// </summary>
        private const int UNKNOWN_ERROR = 9000;
        /// <summary>
        /// Result code used when the renderer offers no pause or seek, or when the protocol check
        /// in SetAVTransportURI refuses the item.
        /// </summary>
        private const int ACTION_NOT_SUPPORT = 9001;
        private DlnaDeviceRT _Device;           //The device that this renderer connection instance is accociated with
        private AVRenderer _Renderer;           //The renderer instance it's self of the renderer connection
        private AVConnection _AC;               //An AVConnection instance for the respective renderer
        /// <summary>
        /// Used only for MPEG program and transport stream video, to find a DLNA profile by parsing
        /// the file; released in Dispose.
        /// </summary>
        private DlnaMediaParserRT mMediaParser;
        /// <summary>
        /// Lists the extra transcoded resources for an item and creates a transcoder for each
        /// request that needs one; released in Dispose.
        /// </summary>
        private DlnaTranscoderEngineRT mMediaTranscoder;
        /// <summary>
        /// The HTTP server the renderer pulls media from; null until
        /// CheckMiniWebServerAndHttpClient first runs, and set back to null by Dispose.
        /// </summary>
        private MiniWebServer MWS;
        /// <summary>
        /// Maps an object ID to either a StorageFile, which is served locally, or a URI string,
        /// which is proxied; GetSessionFileInfo decides between the two by the stored type. The
        /// lock on this table guards it and the next two.
        /// </summary>
        private IDictionary<String, Object> FileTable = new Dictionary<String, Object>();
        /// <summary>
        /// Maps an object ID to the file's basic properties; the value is null when FileTable holds
        /// a URI string.
        /// </summary>
        private IDictionary<String, BasicProperties> FileInfoTable = new Dictionary<String, BasicProperties>();
        /// <summary>
        /// Maps an object ID to its DIDL item, whose Resources list is indexed by the second URL
        /// path segment: entry 0 is the original and later entries are transcoded forms.
        /// </summary>
        private IDictionary<String, MediaItem> MediaItemTable = new Dictionary<String, MediaItem>();
        /// <summary>
        /// Holds the HttpClient of each open proxied stream, keyed by session and disposed in
        /// ProxyCloseSink; ProxyCloseSink and ProxyReceiveSink use it under the FileInfoTable lock.
        /// </summary>
        private IDictionary<HTTPSession, HttpClient> ProxyRequestTable = new Dictionary<HTTPSession, HttpClient>();
        /// <summary>
        /// Holds the running transcoder of each session, stopped and disposed in
        /// TranscoderCloseSink; each session holds at most one, because LocalFileReceiveSink clears
        /// any earlier entry before adding a new one.
        /// </summary>
        private IDictionary<HTTPSession, DlnaTranscoderInterfaceRT> MediaTranscoderTable = new Dictionary<HTTPSession, DlnaTranscoderInterfaceRT>();

        /// <summary>
        /// Will cause the current connection to be established
        /// </summary>
        internal DlnaRendererConnectionRT(
            DlnaDeviceRT device, 
            AVRenderer Renderer,
            AVConnection ac)
        {
            // The renderer and its connection are kept for the lifetime of this object: _Renderer
            // supplies the network interface for the web server and the media URLs, and _AC
            // carries every transport and rendering call.
            _Device = device;
            _Renderer = Renderer;
            _AC = ac;
            // Dispose detaches these same three handlers and unsubscribes, so a handler added here
            // must also be removed there.
            ac.OnPlayStateChanged += new AVConnection.PlayStateChangedHandler(ac_OnPlayStateChanged);
            ac.Subcribe();
            ac.OnVolume += new AVConnection.VolumeChangedHandler(ac_OnVolume);
            ac.OnMute += new AVConnection.MuteStateChangedHandler(ac_OnMute);
            // The parser and the transcoder live as long as this connection; Dispose disposes both
            // and sets them to null.
            mMediaParser = new DlnaMediaParserRT();
            mMediaTranscoder = new DlnaTranscoderEngineRT();
        }

        /// <summary>
        /// Finalization also runs Dispose; because Dispose swallows every exception, nothing thrown
        /// there leaves the finalizer.
        /// </summary>
        ~DlnaRendererConnectionRT()
        {
            Dispose();
        }

        #region ~ Send command IDISPOSABLE implementation ~

        /// <summary>
        /// Tears down in order: the web server first, so no more media requests are served, then
        /// the renderer event subscription, then the parser and the transcoder. A disposed member
        /// is set to null, so a second call skips it. The empty catch means an exception in any
        /// step silently skips every step after it.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (MWS != null)
                {
                    MWS.Dispose();
                    MWS = null;
                }

                _AC.UnSubcribe();
                _AC.OnPlayStateChanged -= new AVConnection.PlayStateChangedHandler(ac_OnPlayStateChanged);
                _AC.OnVolume -= new AVConnection.VolumeChangedHandler(ac_OnVolume);
                _AC.OnMute -= new AVConnection.MuteStateChangedHandler(ac_OnMute);

                if (mMediaParser != null)
                {
                    mMediaParser.Dispose();
                    mMediaParser = null;
                }

                if (mMediaTranscoder != null)
                {
                    mMediaTranscoder.Dispose();
                    mMediaTranscoder = null;
                }
            }
            catch { }
        }
        /// <summary>
        /// Make sure the MiniWebServer instance is created
        /// </summary>
        private void CheckMiniWebServerAndHttpClient()
        {
            // Called at the start of both SetAVTransportURIBy methods, before MWS.LocalIPEndPoint
            // is read to build media URLs. The server listens on the fixed port 55551 on the
            // interface through which the renderer's device reaches this host, and it passes every
            // request it receives to ReceiveSink.
            if (MWS == null)
            {
                MWS = new MiniWebServer(new IPEndPoint(_Renderer.device.InterfaceToHost, 55551));
                MWS.OnReceive += new MiniWebServer.HTTPReceiveHandler(ReceiveSink);
            }
        }

        #endregion

        #region ~ HTTP Server Delegates ~
        /// <summary>
        /// Checks the request and Header for Support of all HTTP content feature conformance
        /// </summary>
        private HTTPMessage CheckAndBuildHeader(out HTTPSession.Range[] RNG, out HTTPSession.TimeRange[] TimeRNG, HTTPMessage request, HTTPSession WebSession, MediaResource resource)
        {
            // Checks a renderer's GET or HEAD against the DLNA headers and the resource's protocol
            // info. It returns either an error reply (400, 406 or 416, with no other headers) or a
            // 200 or 206 header for the body. RNG or TimeRNG is set when the request carried a
            // usable byte or time range; both stay null otherwise, and also whenever an error is
            // returned. The checks run in order: Host, transfer mode, content features, seek
            // support, then range parsing.
            HTTPMessage rsp = new HTTPMessage();
            ProtocolInfoString pis = resource.ProtocolInfo;
            string ct = pis.MimeType;
            // An invalid size becomes -1 and an invalid duration becomes zero; either value makes
            // the matching seek request fail the 406 check below.
            long contentLength = resource.Size.IsValid? (long)resource.Size.m_Value: -1;
            TimeSpan MediaDuration = resource.Duration.IsValid?resource.Duration.m_Value:TimeSpan.FromSeconds(0);
            RNG = null;
            TimeRNG = null;

            // A request without a Host header is refused before any other check.
            if (!request.HasTag("Host"))
            {
                rsp = new HTTPMessage();
                rsp.StatusCode = 400;
                rsp.StatusData = "Bad Request";
                return rsp;
            }
            
            // An empty value is treated as no header, both here and for the other tags read below.
            string TransferModeTag = request.GetTag("transferMode.dlna.org");
            
            if (TransferModeTag != "")
            {
                // Only the three DLNA transfer modes are accepted, in any letter case; any other
                // value gives 400. Background is then allowed for every content type. Streaming is
                // refused for images and Interactive for anything that is not an image, each with
                // 406.
                if (String.Compare(TransferModeTag, "Streaming", StringComparison.OrdinalIgnoreCase) != 0
                    && String.Compare(TransferModeTag, "Interactive", StringComparison.OrdinalIgnoreCase) != 0
                    && String.Compare(TransferModeTag, "Background", StringComparison.OrdinalIgnoreCase) != 0)
                {
                    rsp = new HTTPMessage();
                    rsp.StatusCode = 400;
                    rsp.StatusData = "Bad Request";
                    return rsp;
                }

                if (ct != null)
                {
                    if (ct.StartsWith("image") && String.Compare(TransferModeTag, "Streaming", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        rsp = new HTTPMessage();
                        rsp.StatusCode = 406;
                        rsp.StatusData = "Not Acceptable";
                        return rsp;
                    }

                    if (!ct.StartsWith("image") && String.Compare(TransferModeTag, "Interactive", StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        rsp = new HTTPMessage();
                        rsp.StatusCode = 406;
                        rsp.StatusData = "Not Acceptable";
                        return rsp;
                    }
                }

                // The accepted mode is echoed back exactly as the client spelled it.
                rsp.AddTag("transferMode.dlna.org", TransferModeTag);
            }
            else
            {
                // With no requested mode, the reply names the default: Interactive for images and
                // Streaming for everything else, including an unknown MIME type.
                if (ct != null && ct.StartsWith("image"))
                {
                    rsp.AddTag("transferMode.dlna.org", "Interactive");
                }
                else
                {
                    rsp.AddTag("transferMode.dlna.org", "Streaming");
                }
            }
            
            // The only valid value is 1; an absent header is allowed, and anything else gives 400.
            String getcontentFeaturesTag = request.GetTag("getcontentFeatures.dlna.org");
            if (getcontentFeaturesTag != "" && getcontentFeaturesTag != "1")
            {
                rsp = new HTTPMessage();
                rsp.StatusCode = 400;
                rsp.StatusData = "Bad Request";
                return rsp;
            }

            // Content features are sent only when asked for and known; a wildcard value counts as
            // unknown.
            if (getcontentFeaturesTag != "" && pis != null && pis.ContentFeature != null && pis.ContentFeature != "*")
            {
                rsp.AddTag("contentFeatures.dlna.org", pis.ContentFeature);
            }
            
            rsp.ContentType = ct;
            rsp.OverrideContentLength = true;

            // Four cases give 406: a time seek the resource cannot honour or whose duration is
            // zero; a byte range it cannot honour or whose size is unknown; a play speed together
            // with a byte range; and any realTimeInfo header at all.
            if (      (request.HasTag("TimeSeekRange.dlna.org") && (!pis.SupportsTimeBasedSeek || MediaDuration.TotalMilliseconds <= 0))
                   || (request.HasTag("Range") && (!pis.SupportsByteBasedSeek || contentLength <= 0))
                   || (request.HasTag("PlaySpeed.dlna.org") && request.HasTag("Range"))
                   || (request.HasTag("realTimeInfo.dlna.org")))
            {
                rsp = new HTTPMessage();
                rsp.StatusCode = 406;
                rsp.StatusData = "Not Acceptable";
                return rsp;
            }

            // A byte range takes precedence, and TimeSeekRange is read only when no Range header
            // is present. Example: with contentLength 1000, bytes=100-199 gives Start 100 and End
            // 199, and bytes=100- runs to End 999.
            if (request.GetTag("Range") != "")
            {
                long Start;
                long End;

                List<HTTPSession.Range> rnglist = new List<HTTPSession.Range>();
                DText parser = new DText();
                parser.ATTRMARK = "=";
                parser.MULTMARK = ",";
                parser.SUBVMARK = "-";
                parser[0] = request.GetTag("Range");

                // Each comma-separated entry after the '=' is split at '-' into a start and an
                // end. An entry with an empty start is skipped, so if every entry is skipped RNG
                // stays null and the whole body is served with 200.
                for (int i = 1; i <= parser.DCOUNT(2); ++i)
                {
                    if (parser[2, i, 1] == "")
                    {
                        continue;
                    }

                    if (parser[2, i, 2] == "")
                    {
                        // A non-numeric start or end throws here; the exception passes through
                        // LocalFileReceiveSink into ReceiveSink's catch, which answers 404.
                        Start = long.Parse(parser[2, i, 1].Trim());
                        End = contentLength - 1;
                    }
                    else
                    {
                        Start = long.Parse(parser[2, i, 1].Trim());
                        End = long.Parse(parser[2, i, 2].Trim());
                    }

                    // An inverted range such as 200-100 gives 400. A start at or past the end of
                    // the content, such as 1000- for a 1000-byte file, gives 416.
                    if (End < Start)
                    {
                        rsp = new HTTPMessage();
                        rsp.StatusCode = 400;
                        rsp.StatusData = "Bad Request";
                        return rsp;
                    }

                    if (Start >= contentLength)
                    {
                        rsp = new HTTPMessage();
                        rsp.StatusCode = 416;
                        rsp.StatusData = "Invalid Range";
                        return rsp;
                    }

                    // The length counts both ends: 100-199 gives 1 + (199 - 100) = 100 bytes.
                    rnglist.Add(new HTTPSession.Range(Start, 1 + (End - Start)));
                }

                if (rnglist.Count > 0)
                {
                    RNG = rnglist.ToArray(); 
                }
            }
            else if (request.GetTag("TimeSeekRange.dlna.org") != "")
            {
                // The time range is read like the byte range but as NPT values: npt=10-20 gives a
                // start of 10 s and an end of 20 s, and an open end such as npt=10- runs to the
                // media duration.
                TimeSpan start;
                TimeSpan end;
                List<HTTPSession.TimeRange> rnglist = new List<HTTPSession.TimeRange>();
                DText parser = new DText();
                parser.ATTRMARK = "=";
                parser.MULTMARK = ",";
                parser.SUBVMARK = "-";
                parser[0] = request.GetTag("TimeSeekRange.dlna.org");

                for (int i = 1; i <= parser.DCOUNT(2); ++i)
                {
                    if (parser[2, i, 1] == "")
                    {
                        continue;
                    }

                    if (parser[2, i, 2] == "")
                    {
                        start = Utils.NptToTimeSpan(parser[2, i, 1]);
                        end = MediaDuration;
                    }
                    else
                    {
                        start = Utils.NptToTimeSpan(parser[2, i, 1]);
                        end = Utils.NptToTimeSpan(parser[2, i, 2]);
                    }

                    // An inverted time range gives 400. A start past the duration gives 416, while
                    // a start equal to the duration is accepted.
                    if (end < start)
                    {
                        rsp = new HTTPMessage();
                        rsp.StatusCode = 400;
                        rsp.StatusData = "Bad Request";
                        return rsp;
                    }

                    if (start > MediaDuration)
                    {
                        rsp = new HTTPMessage();
                        rsp.StatusCode = 416;
                        rsp.StatusData = "Invalid Range";
                        return rsp;
                    }

                    rnglist.Add(new HTTPSession.TimeRange(start, end));
                }

                if (rnglist.Count > 0)
                {
                    TimeRNG = rnglist.ToArray();
                }
            }

            // Only the first parsed range shapes the reply. Example: a range of 0-999 on 1000
            // bytes gives 206 with Content-Range "bytes 0-999/1000" and Content-Length 1000.
            if (RNG != null)
            {
                rsp.StatusCode = 206;
                rsp.StatusData = "Partial Content";
                rsp.AddTag("Content-Range", "bytes " + RNG[0].Position.ToString() + "-" + (RNG[0].Position + RNG[0].Length - 1) + "/" + contentLength);
                rsp.AddTag("Content-Length", RNG[0].Length.ToString());
            }
            else if (TimeRNG != null)
            {
                // A time seek stays 200, echoes the range together with the total duration, and is
                // sent chunked with no Content-Length.
                rsp.StatusCode = 200;
                rsp.StatusData = "OK";
                rsp.AddTag("TimeSeekRange.dlna.org", "npt=" + Utils.TimeSpanToNpt(TimeRNG[0].TimeStart) + "-" + Utils.TimeSpanToNpt(TimeRNG[0].TimeEnd) + "/" + Utils.TimeSpanToNpt(MediaDuration));
                rsp.AddTag("Transfer-Encoding", "Chunked");
            }
            else
            {
                rsp.StatusCode = 200;
                rsp.StatusData = "OK";
                // A full reply carries Content-Length when the size is known; otherwise it falls
                // back to chunked encoding.
                if (contentLength > 0)
                {
                    rsp.AddTag("Content-Length", contentLength.ToString());
                }
                else
                {
                    rsp.AddTag("Transfer-Encoding", "Chunked");
                }
            }

            rsp.AddTag("Server", "Windows/6.2 UPnP/1.0 DLNADOC/1.50 GallariaStack/1.0");
            rsp.AddTag("Date", Utils.CurrentTimeRFC1123String());
            return rsp;
        }

        /// <summary>
        /// Resolves a request path of the form /objId/index/name into its stored entry. For
        /// "/12345/1/Clip.mp4" the key is "12345" and the index is 1, while "/12345" or "/12345?x"
        /// gives key "12345" and index 0. The index is read only when a further '/' follows it, so
        /// "/12345/1" gives index 0. A non-numeric index also gives 0, because TryParse sets it to
        /// 0 on failure. All outputs stay null unless the key is registered.
        /// </summary>
        private void GetSessionFileInfo(string DirectiveObj, out string uri, out StorageFile f, out BasicProperties bp, out MediaItem item, out int index)
        {
            uri = null;
            f = null;
            bp = null;
            item = null;
            index = 0;

            string objkey = DirectiveObj;

            if (objkey.Length > 0 && objkey[0] == '/')
            {
                objkey = objkey.Substring(1);
            }

            string cstr;

            if (objkey.IndexOf("/") != -1)
            {
                cstr = objkey.Substring(0, objkey.IndexOf("/"));
                objkey = objkey.Substring(objkey.IndexOf("/") + 1);

                if (objkey.IndexOf("/") != -1)
                {
                    objkey = objkey.Substring(0, objkey.IndexOf("/"));
                    Int32.TryParse(objkey, out index);
                }               
            }
            else
            {
                cstr = objkey;
            }

            if (cstr.IndexOf("?") != -1)
                cstr = cstr.Substring(0, cstr.IndexOf("?"));

            // Reads under the FileTable lock, the same lock both registering methods write under,
            // so the three tables are always seen in step.
            lock (FileTable)
            {
                if (FileTable.ContainsKey(cstr))
                {
                    Object obj = FileTable[cstr];
                    f = obj as StorageFile;
                    uri = obj as string;

                    // A StorageFile entry also fills bp and item; a string entry fills only uri.
                    if (f != null)
                    {
                        // The other two tables are indexed directly. Every key put in FileTable is
                        // written to both of them in the same locked block, so these lookups
                        // always find an entry, though its value may be null.
                        bp = FileInfoTable[cstr];
                        item = MediaItemTable[cstr];
                    }
                }
            }
        }

        /// <summary>
        /// Runs when a proxied session closes: if an HttpClient is still registered for the
        /// session, it is removed and disposed.
        /// </summary>
        private void ProxyCloseSink(HTTPSession sender)
        {
            lock (FileInfoTable)
            {
                HttpClient client;

                if (ProxyRequestTable.TryGetValue(sender, out client))
                {
                    ProxyRequestTable.Remove(sender);
                    client.Dispose();
                }
            }
        }

        /// <summary>
        /// Runs when a transcoding session closes, and also before a new transcoder is registered
        /// for the same session. It stops and disposes any transcoder held for that session, and
        /// does nothing when there is no entry.
        /// </summary>
        private void TranscoderCloseSink(HTTPSession sender)
        {
            lock (FileInfoTable)
            {
                DlnaTranscoderInterfaceRT trans;

                if (MediaTranscoderTable.TryGetValue(sender, out trans))
                {
                    MediaTranscoderTable.Remove(sender);
                    trans.Stop();
                    trans.Dispose();
                }
            }
        }

        /// <summary>
        /// Runs once streaming finishes: it releases the session's stream object and closes the
        /// session, so each response that uses it ends its connection.
        /// </summary>
        private void DoneSink(HTTPSession sender, System.IO.Stream S)
        {
            sender.CloseStreamObject(S);
            sender.Close();
        }

        /// <summary>
        /// async void: the caller gets no completion or exceptions, and no fault here reaches
        /// ReceiveSink's catch; so a malformed Range is answered 400 and a failed origin request
        /// 404 here.
        /// </summary>
        private async void ProxyReceiveSink(String ProxyUri, HTTPMessage request, HTTPSession WebSession)
        {
            // The origin is asked with the same method (HEAD or GET) and the renderer's byte
            // range, which is passed on as a parsed RangeHeaderValue; no other request headers are
            // passed on.
            var req = new HttpRequestMessage();

            if (request.Directive == "HEAD")
            {
                req.Method = System.Net.Http.HttpMethod.Head;
            }
            else
            {
                req.Method = System.Net.Http.HttpMethod.Get;
            }

            req.RequestUri = new Uri(ProxyUri);

            if (request.GetTag("Range") != "")
            {
                System.Net.Http.Headers.RangeHeaderValue range;

                if (!System.Net.Http.Headers.RangeHeaderValue.TryParse(request.GetTag("Range"), out range))
                {
                    var badrsp = new HTTPMessage();
                    badrsp.StatusCode = 400;
                    badrsp.StatusData = "Bad Request";
                    WebSession.Send(badrsp);
                    return;
                }

                req.Headers.Range = range;
            }

            var rsp = new HTTPMessage();
            var httpclient = new HttpClient();
            HttpResponseMessage hrm;

            try
            {
                // ResponseHeadersRead lets the reply be built as soon as the origin's headers
                // arrive; the body is read later as a stream and piped to the renderer.
                var _relatedTask = httpclient.SendAsync(req, System.Net.Http.HttpCompletionOption.ResponseHeadersRead);
                hrm = await _relatedTask;
            }
            catch (Exception ex)
            {
                EventLogger.Log(ex);
                httpclient.Dispose();
                rsp.StatusCode = 404;
                rsp.StatusData = "Not Found";
                WebSession.Send(rsp);
                return;
            }
            string ct = hrm.Content.Headers.ContentType != null ? hrm.Content.Headers.ContentType.MediaType : null;
            long? cl = hrm.Content.Headers.ContentLength;

            if (hrm != null)
            {
                // Copies the first non-empty value of every origin header and content header into
                // the reply, so status-related, length and range headers come from the origin; the
                // DLNA headers are added afterwards.
                foreach (var kv in hrm.Headers)
                {
                    foreach (var v in hrm.Headers.GetValues(kv.Key))
                    {
                        if (!String.IsNullOrEmpty(v))
                        {
                            rsp.AddTag(kv.Key, v);
                            break;
                        }
                    }
                }

                foreach (var kv in hrm.Content.Headers)
                {
                    foreach (var v in hrm.Content.Headers.GetValues(kv.Key))
                    {
                        if (!String.IsNullOrEmpty(v))
                        {
                            rsp.AddTag(kv.Key, v);
                            break;
                        }
                    }
                }

                // The proxy's own Server header and the origin's media type are set over the
                // copied values. The transfer mode is defaulted as in CheckAndBuildHeader, but a
                // requested mode is echoed without validation.
                rsp.AddTag("Server", "Windows/6.2 UPnP/1.0 DLNADOC/1.50 GallariaStack/1.0");
                rsp.ContentType = ct;
                var tm = request.GetTag("transferMode.dlna.org");

                if (tm != "")
                {
                    rsp.AddTag("transferMode.dlna.org", tm);
                }
                else if (!String.IsNullOrEmpty(ct) && ct.StartsWith("image"))
                {
                    rsp.AddTag("transferMode.dlna.org", "Interactive");
                }
                else
                {
                    rsp.AddTag("transferMode.dlna.org", "Streaming");
                }

                // Content features for a proxied resource come from the MIME type alone. With no
                // media properties, each profile mapper makes its property-free choice: audio/mpeg
                // gives MP3 and image/jpeg gives JPEG_LRG. A type that maps to no profile still
                // gets protocol info, with a null profile.
                if(request.GetTag("getcontentFeatures.dlna.org") != "" && !String.IsNullOrEmpty(ct))
                {
                    ProtocolInfoString pis = null;

                    if (ct.StartsWith("audio"))
                    {
                        pis = _createProtocolInfo(ct, _mimeTypeToProfile(ct, (MusicProperties)null));
                    }
                    else if (ct.StartsWith("video"))
                    {
                        pis = _createProtocolInfo(ct, _mimeTypeToProfile(ct, (VideoProperties)null));
                    }
                    else if(ct.StartsWith("image"))
                    {
                        pis = _createProtocolInfo(ct, _mimeTypeToProfile(ct, (ImageProperties)null));
                    }

                    if (pis != null)
                    {
                        rsp.AddTag("contentFeatures.dlna.org", pis.ContentFeature);
                    }
                }

                // The origin's status and reason pass through unchanged, so a 206 from the origin
                // reaches the renderer as 206.
                rsp.StatusCode = (int)hrm.StatusCode;
                rsp.StatusData = hrm.ReasonPhrase;
                rsp.OverrideContentLength = true;
            
                // A HEAD ends here with headers only; the client is disposed because no body will
                // be read.
                if (request.Directive == "HEAD")
                {
                    httpclient.Dispose();
                    
                    EventLogger.Log("Send2:" + rsp.StringPacket);
                    WebSession.Send(rsp);
                    return;
                }

                Stream stream = await hrm.Content.ReadAsStreamAsync();

                // Registers the client under its session so that ProxyCloseSink can dispose it
                // when the session closes; a client left from an earlier request on the same
                // session is disposed first.
                lock (FileInfoTable)
                {
                    HttpClient old;

                    if (ProxyRequestTable.TryGetValue(WebSession, out old))
                    {
                        old.Dispose();
                    }

                    ProxyRequestTable[WebSession] = httpclient;
                }

                // For HTTP/1.0 the session is also closed once the body has been sent.
                if (request.Version == "1.0")
                {
                    WebSession.OnStreamDone += new HTTPSession.StreamDoneHandler(DoneSink);
                }
                
                WebSession.OnClosed += new HTTPSession.SessionHandler(ProxyCloseSink);
                // No ranges are passed because any range was already applied by the origin, so the
                // stream is forwarded as it arrives.
                WebSession.SendStreamObject(stream, (HTTPSession.Range[])null, rsp);
            }
            else
            {
                rsp.StatusCode = 404;
                rsp.StatusData = "Not Found";
                WebSession.Send(rsp);
            }
        }

        /// <summary>
        /// Serves one resource of a registered file: index 0 is the file's own bytes, and any
        /// higher index is produced on the fly by a transcoder. The headers are built from the
        /// requested resource, so the size, duration and seek support of the transcoded form decide
        /// which ranges are allowed. ReceiveSink has already checked that the index lies within
        /// item.Resources.
        /// </summary>
        private void LocalFileReceiveSink(HTTPMessage request, HTTPSession WebSession, StorageFile f, BasicProperties bp, MediaItem item, int index)
        {
            HTTPSession.Range[] RNG;
            HTTPSession.TimeRange[] TimeRNG;

            // _res0 describes the source for the transcoder, and _res1 is what the renderer asked
            // for; they are the same object when the index is 0.
            MediaResource _res0 = (MediaResource)item.Resources[0];
            MediaResource _res1 = (MediaResource)item.Resources[index];

            //Cehck for trasfer mode and content features. CheckAndBuildHeaders
            //
            HTTPMessage request_result = CheckAndBuildHeader(out RNG, out TimeRNG, request, WebSession, _res1);

            //Stop any reading that we might be doing
            //
            WebSession.StopReading();

            // A HEAD, or any error status from the header checks, is answered with headers only,
            // and no stream is opened.
            if (request.Directive == "HEAD" || !request_result.StatusCodeIsOk())
            {
                EventLogger.Log("Send:" + request_result.StringPacket);
                request_result.AddTag("Connection", "Close");
                WebSession.Send(request_result);
                return;
            }

            Stream stream = null;

            if (index == 0)
            {
                try
                {
                    // The original file is streamed directly; if it cannot be opened, the renderer
                    // gets 404 and listeners get the stream error event with the file.
                    stream = new RandomAccessFile(f, FileAccessMode.Read);
                }
                catch(Exception ex)
                {
                    EventLogger.Log(ex);

                    request_result = new HTTPMessage();
                    request_result.StatusCode = 404;
                    request_result.StatusData = "Not Found";
                    request_result.AddTag("Connection", "Close");
                    WebSession.Send(request_result);

                    if (OnRendererConnectionStreamErrorEvent != null)
                    {
                        OnRendererConnectionStreamErrorEvent(this, f);
                    }

                    return;
                }
            }
            else
            {
                try
                {
                    DlnaTranscoderInterfaceRT transinrerface;
                    // The transcoder receives the source file, its resource, the wanted output
                    // resource and, for a time seek, only the first requested window. It must
                    // start before its output stream is taken.
                    DlnaTranscoderParamRT param = new DlnaTranscoderParamRT();
                    param.InFile = f;
                    param.inResource = _res0;
                    param.OutResource = _res1;
                    if (TimeRNG != null)
                    {
                        param.TimeStart = TimeRNG[0].TimeStart;
                        param.TimeEnd = TimeRNG[0].TimeEnd;
                    }

                    transinrerface = mMediaTranscoder.CreateTranscoderInterface(param);

                    if (transinrerface.Start())
                    {
                        stream = transinrerface.GetTranscodedStream();

                        // Clears any transcoder still held for this session before adding the new
                        // one, which also keeps Add from meeting a duplicate key; the OnClosed
                        // handler frees the new one when the session ends.
                        TranscoderCloseSink(WebSession);

                        MediaTranscoderTable.Add(WebSession, transinrerface);
                        WebSession.OnClosed += new HTTPSession.SessionHandler(TranscoderCloseSink);
                    }
                    else
                    {
                        // A transcoder that fails to start is disposed at once and the request
                        // gets 500, with no stream error event raised.
                        transinrerface.Dispose();

                        request_result = new HTTPMessage();
                        request_result.StatusCode = 500;
                        request_result.StatusData = "Internal Server Error";
                        request_result.AddTag("Connection", "Close");
                        WebSession.Send(request_result);
                        return;
                    }
                }
                catch(Exception ex)
                {
                    EventLogger.Log(ex);

                    request_result = new HTTPMessage();
                    request_result.StatusCode = 500;
                    request_result.StatusData = "Internal Server Error";
                    request_result.AddTag("Connection", "Close");
                    WebSession.Send(request_result);

                    if (OnRendererConnectionStreamErrorEvent != null)
                    {
                        OnRendererConnectionStreamErrorEvent(this, f);
                    }

                    return;
                }
            }

            // Both HTTP versions get Connection: Close and DoneSink, so the session is closed once
            // the stream has been sent.
            if (request.Version == "1.0")
            {
                request_result.AddTag("Connection", "Close");
                WebSession.OnStreamDone += new HTTPSession.StreamDoneHandler(DoneSink);
            }
            else
            {
                request_result.AddTag("Connection", "Close");
                WebSession.OnStreamDone += new HTTPSession.StreamDoneHandler(DoneSink);
            }

            // A stream failure raises OnRendererConnectionStreamErrorEvent only for a direct-file
            // stream; see WebSession_OnStreamError.
            WebSession.OnStreamError += WebSession_OnStreamError;

            // With a time seek no byte ranges are passed, and the window reaches only the
            // transcoder, through param. Otherwise RNG, which may be null, selects the bytes to
            // send.
            if (TimeRNG != null)
            {
                WebSession.SendStreamObject(stream, (HTTPSession.Range[])null, request_result);
            }
            else
            {
                WebSession.SendStreamObject(stream, RNG, request_result);
            }
        }

        /// <summary>
        /// Maps a failed send back to its file. Only a RandomAccessFile stream with its StorageFile
        /// set raises the event, so transcoded streams raise no stream error event here.
        /// </summary>
        void WebSession_OnStreamError(HTTPSession sender, Stream stream)
        {
            var random_access_file = stream as RandomAccessFile;

            if (random_access_file != null && random_access_file.SF != null && OnRendererConnectionStreamErrorEvent != null)
            {
                OnRendererConnectionStreamErrorEvent(this, random_access_file.SF);
            }
        }

        /// <summary>
        /// Receives every request the web server gets. A GET or HEAD is resolved by object ID and
        /// goes to LocalFileReceiveSink when a registered file and a valid resource index are
        /// found, or to ProxyReceiveSink when the ID maps to a URI; anything else gets 404. Other
        /// methods get status 500. An exception thrown while dispatching also becomes 404, but only
        /// a synchronous one, because the proxy path is async void.
        /// </summary>
        private void ReceiveSink(HTTPMessage request, HTTPSession WebSession)
        {
            HTTPMessage rsp = new HTTPMessage();
            EventLogger.Log("ReceiveSink:" + request.StringPacket);

            if (request.Directive == "HEAD" || request.Directive == "GET")               // Only Process "HEAD/"GET" Messages
            {
                try
                {
                    String uri;
                    StorageFile f;
                    BasicProperties bp;
                    MediaItem item;
                    int index;

                    String directive_obj = request.DirectiveObj;

                    if (directive_obj.StartsWith("http://"))
                    {
                        try
                        {
                            var targeturi = new Uri(directive_obj);
                            directive_obj = targeturi.PathAndQuery;
                        }
                        catch
                        {

                        }
                    }

                    GetSessionFileInfo(directive_obj, out uri, out f, out bp, out item, out index);

                    // A file whose metadata could not be built is stored with a null item. It
                    // fails this test and, because its FileTable entry is not a string either,
                    // ends as 404. An out-of-range index also ends as 404.
                    if (f != null && bp != null && item != null && index >= 0 && index < item.Resources.Length)
                    {
                        LocalFileReceiveSink(request, WebSession, f, bp, item, index);
                        return;
                    }
                    else if (uri != null)
                    {
                        ProxyReceiveSink(uri, request, WebSession);
                        return;
                    }
                    else
                    {
                        rsp.StatusCode = 404;
                        rsp.StatusData = "Not Found";
                    }
                }
                catch (Exception)
                {
                    rsp.StatusCode = 404;
                    rsp.StatusData = "Not Found";
                }

                WebSession.Send(rsp);
            }
            else
            {
                rsp.StatusCode = 500;
                rsp.StatusData = "Not implemented";
                WebSession.Send(rsp);
            }      
        }

        #endregion

        #region ~ AVConnection Delegates ~

        /// <summary>
        /// Raises the connection's mute change again as this object's event; nothing is raised when
        /// there are no listeners.
        /// </summary>
        private void ac_OnMute(AVConnection sender, bool NewMuteStatus)
        {
            if (OnRendererConnectionMuteChangedEvent != null)
            {
                OnRendererConnectionMuteChangedEvent(this, NewMuteStatus);
            }
        }

        /// <summary>
        /// Passes the reported volume through unchanged to any listeners.
        /// </summary>
        private void ac_OnVolume(AVConnection sender, UInt16 Volume)
        {
            if (OnRendererConnectionVolumeChangedEvent != null)
            {
                OnRendererConnectionVolumeChangedEvent(this, Volume);
            }
        }

        /// <summary>
        /// Recording and seeking are reported as PLAYING, and PAUSED as PAUSED_PLAYBACK. Any state
        /// not listed stays UNKNOWN, and the event is raised for every change, unknown ones
        /// included.
        /// </summary>
        private void ac_OnPlayStateChanged(AVConnection sender, AVConnection.PlayState NewState)
        {
            EnRendererConnectionStatusRT status = EnRendererConnectionStatusRT.UNKNOWN;

            switch (NewState)
            {
                case AVConnection.PlayState.PLAYING:
                    status = EnRendererConnectionStatusRT.PLAYING;
                    break;

                case AVConnection.PlayState.RECORDING:
                    status = EnRendererConnectionStatusRT.PLAYING;
                    break;

                case AVConnection.PlayState.SEEKING:
                    status = EnRendererConnectionStatusRT.PLAYING;
                    break;

                case AVConnection.PlayState.STOPPED:
                    status = EnRendererConnectionStatusRT.STOPPED;
                    break;

                case AVConnection.PlayState.PAUSED:
                    status = EnRendererConnectionStatusRT.PAUSED_PLAYBACK;
                    break;

                case AVConnection.PlayState.TRANSITIONING:
                    status = EnRendererConnectionStatusRT.TRANSITIONING;
                    break;
            }

            if (OnRendererConnectionObserverEvent != null)
            {
                OnRendererConnectionObserverEvent(this, status);
            }
        }

        #endregion

        #region ~ IDlnaRenderer implementation ~
        /// <summary>
        /// The observer event gets play-state changes, the stream error event gets the StorageFile
        /// whose streaming failed, and the other two get the renderer's volume and mute reports.
        /// </summary>
        public event RendererConnectionObserverEvent OnRendererConnectionObserverEvent;
        public event RendererConnectionStreamErrorEvent OnRendererConnectionStreamErrorEvent;
        public event RendererConnectionVolumeChangedEvent OnRendererConnectionVolumeChangedEvent;
        public event RendererConnectionMuteChangedEvent OnRendererConnectionMuteChangedEvent;

        /// <summary>
        /// Hands an existing item's URI and DIDL metadata to the renderer without serving anything
        /// locally. The task result is 0 on success, the renderer's UPnP error code, UNKNOWN_ERROR
        /// when the call fails without one or the URI does not parse, or ACTION_NOT_SUPPORT from
        /// the protocol check below. An item that is not a DlnaMediaItemRT faults the task through
        /// the outer catch.
        /// </summary>
        public IAsyncOperation<int> SetAVTransportURI(IDlnaMediaItemRT item)
        {
            var tcs = new TaskCompletionSource<int>();

            try
            {
                var uristr = ((DlnaMediaItemRT)item).MediaObject.ToDidl();

                try
                {
                    var uri = new Uri(item.Resource.URI);

                    if (uri.Host == null)
                    {
                        tcs.SetResult(UNKNOWN_ERROR);
                        return tcs.Task.AsAsyncOperation();
                    }
                }
                catch
                {
                    tcs.SetResult(UNKNOWN_ERROR);
                    return tcs.Task.AsAsyncOperation();
                }

                // Only for a renderer whose friendly name equals this exact string, the item's
                // MIME type is first checked against the renderer's protocol info and refused with
                // ACTION_NOT_SUPPORT when it is not listed.
                if (_Renderer.FriendlyName == "7.3.26.2 DMR" 
                    && !_Renderer.SupportsProtocolInfo(ProtocolInfoString.CreateHttpGetProtocolInfoStringWithMimeType(item.ProtocolInfo.MimeType)))
                {
                    tcs.SetResult(ACTION_NOT_SUPPORT);
                    return tcs.Task.AsAsyncOperation();
                }
                
                // The returned operation completes only when the renderer answers and this
                // callback runs; the result follows the rule every transport call below shares: 0,
                // the UPnP error code, or UNKNOWN_ERROR.
                _AC.SetAVTransportURI(item.Resource.URI, uristr, null,
                    (CpAVTransport sender, uint InstanceID, String CurrentURI, String CurrentURIMetaData, UPnPInvokeException e, Object _Tag) =>
                    {
                        int result = 0;
                        if (e != null)
                        {
                            if (e.UPNP != null)
                            {
                                result = e.UPNP.ErrorCode;
                            }
                            else
                            {
                                result = UNKNOWN_ERROR;
                            }
                        }

                        tcs.SetResult(result);
                    });

                return tcs.Task.AsAsyncOperation();
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }

            return tcs.Task.AsAsyncOperation();
        }

        /// <summary>
        /// Builds http-get protocol info for a MIME type and a DLNA profile. Images are flagged for
        /// background and interactive transfer, everything else for background and streaming, and
        /// byte seeking is always declared. The content-features string is serialized from these
        /// flags last, so a flag set after that call would not appear in it.
        /// </summary>
        private ProtocolInfoString _createProtocolInfo(String mimeType, String profile)
        {
            ProtocolInfoString pis = new ProtocolInfoString();
            pis.Protocol = "http-get";
            pis.Network = "*";
            pis.MimeType = mimeType;
            pis.Profile = profile;

            if (mimeType.StartsWith("image"))
            {
                pis.TM_B = true;
                pis.TM_I = true;
            }
            else
            {
                pis.TM_B = true;
                pis.TM_S = true;
            }

            pis.SupportsByteBasedSeek = true;
            pis.ContentFeature = pis.DLNA_Serialize_ContentFeature();
            return pis;
        }

        /// <summary>
        /// Picks a DLNA video profile from the MIME type and, where needed, the frame size; vp may
        /// be null, in which case the size tests fail. For video/mpeg, width 352 gives MPEG1,
        /// height 480 or 240 gives NTSC, 576 or 288 gives PAL, and anything else gives NTSC. A
        /// transport stream up to 720 wide is SD, and a wider or unknown one is HD. Unlisted types
        /// return null.
        /// </summary>
        private String _mimeTypeToProfile(String mimeType, VideoProperties vp)
        {
            if (String.Compare(mimeType, "video/mpeg", StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (vp != null && vp.Width == 352)
                    return "MPEG1";
                else if (vp != null && (vp.Height == 480 || vp.Height == 240))
                    return "MPEG_PS_NTSC";
                else if (vp != null && (vp.Height == 576 || vp.Height == 288))
                    return "MPEG_PS_PAL";
                else
                {
                    return "MPEG_PS_NTSC";
                }
            }
            else if (String.Compare(mimeType, "video/vnd.dlna.mpeg-tts", StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (vp != null && vp.Width <= 720)
                    return "MPEG_TS_SD_NA";
                else
                {
                    return "MPEG_TS_HD_NA";
                }
            }
            else if (String.Compare(mimeType, "video/3gpp", StringComparison.OrdinalIgnoreCase) == 0
                || String.Compare(mimeType, "video/mp4", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return "AVC_MP4_MP_SD_AAC";
            }
            else if (String.Compare(mimeType, "video/x-ms-wmv", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return "WMVMED_BASE";
            }
            else if (String.Compare(mimeType, "video/x-ms-asf", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return "MPEG4_P2_ASF_SP_G726";
            }

            return null;
        }

        /// <summary>
        /// Picks a DLNA audio profile, mostly from the MIME type alone; mp only splits ADTS AAC and
        /// WMA by bitrate. ADTS at 256000 bit/s gives AAC_ADTS_320, and with mp null the higher
        /// profile is chosen; WMA up to 192999 gives WMABASE. audio/L16 is matched as a
        /// case-sensitive prefix, so parameters such as ;rate=44100 may follow. Unlisted types
        /// return null.
        /// </summary>
        private String _mimeTypeToProfile(String mimeType, MusicProperties mp)
        {
            if (String.Compare(mimeType, "audio/vnd.dolby.dd-raw", StringComparison.OrdinalIgnoreCase) == 0
                || String.Compare(mimeType, "audio/ac3", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return "AC3";
            }
            else if (String.Compare(mimeType, "audio/3gpp", StringComparison.OrdinalIgnoreCase) == 0 || String.Compare(mimeType, "audio/mp4", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return "AAC_ISO";
            }
            else if (String.Compare(mimeType, "audio/x-sony-oma", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return "ATRAC3plus";
            }
            else if (mimeType.StartsWith("audio/L16"))
            {
                return "LPCM";
            }
            else if (String.Compare(mimeType, "audio/mpeg", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return "MP3";
            }
            else if (String.Compare(mimeType, "audio/vnd.dlna.adts", StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (mp != null && mp.Bitrate <= 320000)
                    return "AAC_ADTS_320";
                else
                {
                    return "AAC_ADTS";
                }
            }
            else if (String.Compare(mimeType, "audio/x-ms-wma", StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (mp != null && mp.Bitrate <= 192999)
                    return "WMABASE";
                else
                {
                    return "WMAFULL";
                }
            }

            return null;
        }

        /// <summary>
        /// JPEG variants are sized against two bounds: 640x480 gives JPEG_SM, 800x600 gives
        /// JPEG_MED, and anything larger, or ip null, gives JPEG_LRG. PNG is always PNG_LRG, and
        /// other types return null.
        /// </summary>
        private String _mimeTypeToProfile(String mimeType, ImageProperties ip)
        {
            if (String.Compare(mimeType, "image/jpeg", StringComparison.OrdinalIgnoreCase) == 0
                || String.Compare(mimeType, "image/jpg", StringComparison.OrdinalIgnoreCase) == 0
                || String.Compare(mimeType, "image/jp2", StringComparison.OrdinalIgnoreCase) == 0)
            {
                if (ip != null && ip.Width <= 640 && ip.Height <= 480)
                {
                    return "JPEG_SM";
                }
                else if (ip != null && ip.Width <= 1024 && ip.Height <= 768)
                {
                    return "JPEG_MED";
                }
                else
                {
                    return "JPEG_LRG";
                }
            }
            else if (String.Compare(mimeType, "image/png", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return "PNG_LRG";
            }

            return null;
        }

        /// <summary>
        /// Publishes a local file to the renderer. It builds a DIDL item with the original as
        /// resource 0 and any transcoded forms as resources 1 to n, registers it under an object ID
        /// taken from the hash of the file path, then sends the URL of resource 0 with the
        /// metadata. It runs on the thread pool, and its result codes are those of
        /// SetAVTransportURI's callback.
        /// </summary>
        public IAsyncOperation<int> SetAVTransportURIByStorageFile(StorageFile file)
        {
            return Task.Run(async () =>
            {
                // The same path gives the same ID within a run, so publishing a file again
                // overwrites its table entries instead of adding new ones.
                string objId = Math.Abs(file.Path.GetHashCode()).ToString();
                BasicProperties bp = await file.GetBasicPropertiesAsync();
                string profile;
                string resUrl = null;
                string metaData = null;
                MediaResource res = null;
                MediaItem item = null;

                TaskCompletionSource<int> tcs;
                CheckMiniWebServerAndHttpClient();

                // The escaped display name and the extension only decorate the URL;
                // GetSessionFileInfo looks up by the first two segments. For ID 123, name Song and
                // type .mp3, resUrl0 ends in /123/0/Song.mp3, and the first transcoded resource
                // ends in /123/1/Song plus its mapped extension.
                String itemTitle = HTTPMessage.EscapeString(file.DisplayName);
                resUrl = "http://" + _Renderer.Interface.ToString() + ":" + MWS.LocalIPEndPoint.Port.ToString() + "/" + objId + "/{0}/" + itemTitle + "{1}";
                String resUrl0 = String.Format(resUrl, 0, file.FileType);

                try
                {
                    // The branch is chosen by the lower-cased content type. A file that matches
                    // none and is not .pcm or .lpcm leaves item null, so the renderer is sent the
                    // URL with empty metadata and later requests for it get 404.
                    if (file.ContentType.ToLowerInvariant().StartsWith("image"))
                    {
                        ImageProperties ip = await file.Properties.GetImagePropertiesAsync();
                        profile = _mimeTypeToProfile(file.ContentType, ip);
                        OpenSource.UPnP.AV.CdsMetadata.MediaBuilder.imageItem item1 = new OpenSource.UPnP.AV.CdsMetadata.MediaBuilder.imageItem();
                        OpenSource.UPnP.AV.CdsMetadata.ResourceBuilder.ImageItem res1 = new OpenSource.UPnP.AV.CdsMetadata.ResourceBuilder.ImageItem();

                        // An empty embedded title falls back to the display name, and the item
                        // date is the date taken.
                        item1.title = String.IsNullOrWhiteSpace(ip.Title) ? file.DisplayName : ip.Title;
                        item1.ID = objId;
                        item1.IdIsValid = true;
                        item1.IsRestricted = true;
                        item1.longDescription = file.DisplayName;
                        item1.description = file.DisplayName;
                        item1.date = new _DateTime(ip.DateTaken.UtcDateTime);
                        item = MediaBuilder.CreateItem(item1);

                        res1.contentUri = resUrl0;
                        res1.protocolInfo = _createProtocolInfo(file.ContentType, profile);
                        res1.resolution = new ImageDimensions((int)ip.Width, (int)ip.Height);
                        res1.size = new _ULong(bp.Size);
                        res = (MediaResource)ResourceBuilder.CreateResource(res1);
                    }
                    else if (file.ContentType.ToLowerInvariant().StartsWith("audio"))
                    {
                        MusicProperties mp = await file.Properties.GetMusicPropertiesAsync();
                        profile = _mimeTypeToProfile(file.ContentType, mp);
                        OpenSource.UPnP.AV.CdsMetadata.MediaBuilder.musicTrack item1 = new OpenSource.UPnP.AV.CdsMetadata.MediaBuilder.musicTrack();
                        OpenSource.UPnP.AV.CdsMetadata.ResourceBuilder.MusicTrack res1 = new OpenSource.UPnP.AV.CdsMetadata.ResourceBuilder.MusicTrack();

                        item1.title = String.IsNullOrWhiteSpace(mp.Title) ? file.DisplayName : mp.Title;
                        item1.ID = objId;
                        item1.IdIsValid = true;
                        item1.IsRestricted = true;
                        item1.longDescription = file.DisplayName;
                        item1.description = file.DisplayName;
                        if (!String.IsNullOrWhiteSpace(mp.Artist))
                        {
                            item1.creator = mp.Artist;
                        }

                        if (mp.Genre != null && mp.Genre.Count > 0)
                        {
                            item1.genre = mp.Genre.ToArray();
                        }

                        if (!String.IsNullOrWhiteSpace(mp.Album))
                        {
                            item1.album = new String[] { mp.Album };
                        }

                        // A non-empty artist is written twice: as the creator and in an
                        // AlbumArtist role.
                        if (!String.IsNullOrWhiteSpace(mp.Artist))
                        {
                            OpenSource.UPnP.AV.CdsMetadata.PersonWithRole artist_item = new PersonWithRole();
                            artist_item.Name = mp.Artist;
                            artist_item.Role = "AlbumArtist";
                            item1.artist = new OpenSource.UPnP.AV.CdsMetadata.PersonWithRole[]{artist_item};
                        }

                        item = MediaBuilder.CreateItem(item1);

                        res1.contentUri = resUrl0;
                        res1.protocolInfo = _createProtocolInfo(file.ContentType, profile);
                        res1.bitrate = new _UInt(mp.Bitrate);
                        res1.duration = new _TimeSpan(mp.Duration);
                        res1.size = new _ULong(bp.Size);
                        res = (MediaResource)ResourceBuilder.CreateResource(res1);
                    }
                    else if (file.ContentType.ToLowerInvariant().StartsWith("video"))
                    {
                        VideoProperties vp = await file.Properties.GetVideoPropertiesAsync();
                        profile = _mimeTypeToProfile(file.ContentType, vp);
                        OpenSource.UPnP.AV.CdsMetadata.MediaBuilder.videoItem item1 = new OpenSource.UPnP.AV.CdsMetadata.MediaBuilder.videoItem();
                        OpenSource.UPnP.AV.CdsMetadata.ResourceBuilder.Movie res1 = new OpenSource.UPnP.AV.CdsMetadata.ResourceBuilder.Movie();

                        // Video titles always use the display name, and the creator is set to the
                        // literal UNKNOWN.
                        item1.title = file.DisplayName;
                        item1.ID = objId;
                        item1.IdIsValid = true;
                        item1.IsRestricted = true;
                        item1.longDescription = file.DisplayName;
                        item1.description = file.DisplayName;
                        item1.creator = "UNKNOWN";
                        item = MediaBuilder.CreateItem(item1);

                        // Only MPEG program and transport streams are parsed; a profile found by
                        // the parser replaces the one chosen from the frame size.
                        if (String.Compare(file.ContentType.ToLowerInvariant(), "video/mpeg", StringComparison.OrdinalIgnoreCase) == 0
                            || String.Compare(file.ContentType.ToLowerInvariant(), "video/vnd.dlna.mpeg-tts", StringComparison.OrdinalIgnoreCase) == 0)
                        {
                            //By parsing the file to determine compatiable dlna profile
                            var meta_info = mMediaParser.ParseFile(file);

                            if (meta_info != null && meta_info.DlnaProfile != null)
                            {
                                profile = meta_info.DlnaProfile;
                            }
                        }

                        res1.contentUri = resUrl0;
                        res1.protocolInfo = _createProtocolInfo(file.ContentType, profile);
                        res1.duration = new _TimeSpan(vp.Duration);
                        res1.resolution = new ImageDimensions((int)vp.Width, (int)vp.Height);
                        res1.size = new _ULong(bp.Size);
                        res = (MediaResource)ResourceBuilder.CreateResource(res1);
                    }
                    else if (file.FileType.ToLowerInvariant() == ".pcm" || file.FileType.ToLowerInvariant() == ".lpcm")
                    {
                        String ctype = "audio/L16;rate=44100;channels=2";
                        String pf = _mimeTypeToProfile(ctype, (MusicProperties)null);
                        OpenSource.UPnP.AV.CdsMetadata.MediaBuilder.musicTrack item1 = new OpenSource.UPnP.AV.CdsMetadata.MediaBuilder.musicTrack();
                        OpenSource.UPnP.AV.CdsMetadata.ResourceBuilder.MusicTrack res1 = new OpenSource.UPnP.AV.CdsMetadata.ResourceBuilder.MusicTrack();

                        item1.title = file.DisplayName;
                        item1.ID = objId;
                        item1.IdIsValid = true;
                        item1.IsRestricted = true;
                        item1.longDescription = file.DisplayName;
                        item1.description = file.DisplayName;
                        item = MediaBuilder.CreateItem(item1);

                        res1.contentUri = resUrl0;
                        res1.protocolInfo = _createProtocolInfo(ctype, pf);
                        res1.size = new _ULong(bp.Size);
                        res = (MediaResource)ResourceBuilder.CreateResource(res1);
                    }

                    if (item != null && res != null)
                    {
                        item.AddResource(res);

                        try
                        {
                            // The transcoder lists the forms it can produce from this file. Each
                            // gets URL index ii + 1 and an extension mapped from its MIME type, so
                            // its position in the item's resources matches the index in its URL. A
                            // failure here leaves the item with only the original resource.
                            mMediaTranscoder.GetTranscoderMediaResources(file, res, out List<MediaResource> transresource);

                            for (int ii = 0; ii < transresource.Count; ii++)
                            {
                                transresource[ii].ContentUri = String.Format(resUrl, ii + 1, MimeTypes.MimeToExtension(transresource[ii].ProtocolInfo.MimeType));
                                item.AddResource(transresource[ii]);
                            }
                        }
                        catch (Exception ex)
                        {
                            EventLogger.Log(ex);
                        }

                        // Serialized after every resource has been added, so the renderer sees the
                        // transcoded choices as well.
                        metaData = item.ToDidl(false, true);
                    }
                }
                catch (Exception ex0)
                {
                    EventLogger.Log(ex0);
                }

                // The three tables are written together under one lock even when item is null, so
                // ReceiveSink's lookup never finds a partial entry.
                lock (FileTable)
                {
                    FileTable[objId] = file;
                    FileInfoTable[objId] = bp;
                    MediaItemTable[objId] = item;
                }

                // Completes when the renderer answers SetAVTransportURI; if the call itself
                // throws, the task is faulted instead.
                tcs = new TaskCompletionSource<int>();

                try
                {
                    _AC.SetAVTransportURI(resUrl0, metaData == null ? "" : metaData, null,
                        (CpAVTransport sender, uint InstanceID, String CurrentURI, String CurrentURIMetaData, UPnPInvokeException e, Object _Tag) =>
                        {
                            int result = 0;
                            if (e != null)
                            {
                                if (e.UPNP != null)
                                {
                                    result = e.UPNP.ErrorCode;
                                }
                                else
                                {
                                    result = UNKNOWN_ERROR;
                                }
                            }
                            tcs.SetResult(result);
                        });
                }
                catch (Exception ex0)
                {
                    tcs.TrySetException(ex0);
                }

                return await tcs.Task;

            }).AsAsyncOperation();
        }

        /// <summary>
        /// Publishes a remote URI, first sending a HEAD request to learn its MIME type and length.
        /// Images are fetched into a streamed StorageFile and served like local files. Audio and
        /// video stay remote, and ProxyReceiveSink proxies them on each request. The renderer
        /// always gets a local URL whose name is 1000 plus an extension mapped from the MIME type.
        /// </summary>
        public IAsyncOperation<int> SetAVTransportURIByURI(String uri)
        {
            return Task.Run(async () =>
            {
                string objId = Math.Abs(uri.GetHashCode()).ToString();
                string profile;
                string resUrl = null;
                string metaData = null;
                MediaResource res = null;
                MediaItem item = null;
                StorageFile file = null;
                BasicProperties bp = null;
                TaskCompletionSource<int> tcs;
                CheckMiniWebServerAndHttpClient();

                var req = new HttpRequestMessage();
                req.Method = System.Net.Http.HttpMethod.Head;
                req.RequestUri = new Uri(uri);
                var httpclient = new HttpClient();

                var hrm = await httpclient.SendAsync(req, System.Net.Http.HttpCompletionOption.ResponseHeadersRead);

                // -404 is returned only when no response object comes back; an HTTP error status
                // by itself does not stop the method.
                if (hrm == null)
                {
                    return -404;
                }

                string fn = "1000";
                string ct = hrm.Content.Headers.ContentType.MediaType;
                // The length may be absent; in that case no size is set on the audio and video
                // resources.
                long? cl = hrm.Content.Headers.ContentLength;
                string ext = MimeTypes.MimeToExtension(ct);
                resUrl = "http://" + _Renderer.Interface.ToString() + ":" + MWS.LocalIPEndPoint.Port.ToString() + "/" + objId + "/0/" + fn + ext;
                httpclient.Dispose();

                try
                {
                    if (ct.StartsWith("image"))
                    {
                        OpenSource.UPnP.AV.CdsMetadata.MediaBuilder.imageItem item1 = new OpenSource.UPnP.AV.CdsMetadata.MediaBuilder.imageItem();
                        OpenSource.UPnP.AV.CdsMetadata.ResourceBuilder.ImageItem res1 = new OpenSource.UPnP.AV.CdsMetadata.ResourceBuilder.ImageItem();
                        // For an image, the streamed file supplies the size and image properties,
                        // and the file itself is registered, so requests are served as local file
                        // index 0.
                        file = await StorageFile.CreateStreamedFileFromUriAsync(fn + ext, new Uri(uri), null);
                        var stream = await file.OpenReadAsync();
                        stream.Dispose();
                        bp = await file.GetBasicPropertiesAsync();
                        ImageProperties ip = await file.Properties.GetImagePropertiesAsync();
                        profile = _mimeTypeToProfile(file.ContentType, ip);
                       
                        item1.title = String.IsNullOrWhiteSpace(ip.Title) ? file.DisplayName : ip.Title;
                        item1.ID = objId;
                        item1.IdIsValid = true;
                        item1.IsRestricted = true;
                        item1.longDescription = file.DisplayName;
                        item1.description = file.DisplayName;
                        item1.date = new _DateTime(ip.DateTaken.UtcDateTime);
                        item = MediaBuilder.CreateItem(item1);

                        res1.contentUri = resUrl;
                        res1.protocolInfo = _createProtocolInfo(file.ContentType, profile);
                        res1.resolution = new ImageDimensions((int)ip.Width, (int)ip.Height);
                        res1.size = new _ULong(bp.Size);
                        res = (MediaResource)ResourceBuilder.CreateResource(res1);
                    }
                    else if (ct.StartsWith("audio"))
                    {
                        // Audio and video get no media properties, so their profiles come from the
                        // MIME type alone and their titles are the fixed name.
                        profile = _mimeTypeToProfile(ct, (MusicProperties)null);
                        OpenSource.UPnP.AV.CdsMetadata.MediaBuilder.musicTrack item1 = new OpenSource.UPnP.AV.CdsMetadata.MediaBuilder.musicTrack();
                        OpenSource.UPnP.AV.CdsMetadata.ResourceBuilder.MusicTrack res1 = new OpenSource.UPnP.AV.CdsMetadata.ResourceBuilder.MusicTrack();

                        item1.title = fn;
                        item1.ID = objId;
                        item1.IdIsValid = true;
                        item1.IsRestricted = true;
                        item1.longDescription = fn;
                        item1.description = fn;
                        item = MediaBuilder.CreateItem(item1);

                        res1.contentUri = resUrl;
                        res1.protocolInfo = _createProtocolInfo(ct, profile);
                        if (cl != null)
                        {
                            res1.size = new _ULong((ulong)cl.Value);
                        }
                        res = (MediaResource)ResourceBuilder.CreateResource(res1);
                    }
                    else if (ct.StartsWith("video"))
                    {
                        profile = _mimeTypeToProfile(ct, (VideoProperties)null);
                        OpenSource.UPnP.AV.CdsMetadata.MediaBuilder.videoItem item1 = new OpenSource.UPnP.AV.CdsMetadata.MediaBuilder.videoItem();
                        OpenSource.UPnP.AV.CdsMetadata.ResourceBuilder.Movie res1 = new OpenSource.UPnP.AV.CdsMetadata.ResourceBuilder.Movie();

                        item1.title = fn;
                        item1.ID = objId;
                        item1.IdIsValid = true;
                        item1.IsRestricted = true;
                        item1.longDescription = fn;
                        item1.description = fn;
                        item1.creator = "UNKNOWN";
                        item = MediaBuilder.CreateItem(item1);

                        res1.contentUri = resUrl;
                        res1.protocolInfo = _createProtocolInfo(ct, profile);
                        if (cl != null)
                        {
                            res1.size = new _ULong((ulong)cl.Value);
                        }
                        res = (MediaResource)ResourceBuilder.CreateResource(res1);
                    }

                    if (item != null && res != null)
                    {
                        item.AddResource(res);
                        metaData = item.ToDidl(false, true);
                    }
                }
                catch (Exception ex0)
                {
                    EventLogger.Log(ex0);
                }

                // When no file was created (for audio, for video, or when an image step failed),
                // the URI string is stored instead, which sends later requests through the proxy.
                lock (FileTable)
                {
                    if (file != null && bp != null)
                    {
                        FileTable[objId] = file;
                        FileInfoTable[objId] = bp;
                        MediaItemTable[objId] = item;
                    }
                    else
                    {
                        FileTable[objId] = uri;
                        FileInfoTable[objId] = null;
                        MediaItemTable[objId] = item;
                    }
                }

                tcs = new TaskCompletionSource<int>();

                try
                {
                    _AC.SetAVTransportURI(resUrl, metaData == null ? "" : metaData, null,
                        (CpAVTransport sender, uint InstanceID, String CurrentURI, String CurrentURIMetaData, UPnPInvokeException e, Object _Tag) =>
                        {
                            int result = 0;
                            if (e != null)
                            {
                                if (e.UPNP != null)
                                {
                                    result = e.UPNP.ErrorCode;
                                }
                                else
                                {
                                    result = UNKNOWN_ERROR;
                                }
                            }
                            tcs.SetResult(result);
                        });
                }
                catch (Exception ex0)
                {
                    tcs.TrySetException(ex0);
                }

                return await tcs.Task;

            }).AsAsyncOperation();
        }

        /// <summary>
        /// Start playback of the renderer at 1x speed
        /// </summary>
        public IAsyncOperation<int> Play()
        {
            // Completes with 0, the UPnP error code, or UNKNOWN_ERROR once the renderer answers;
            // if the call throws before it is sent, the operation faults instead.
            var tcs = new TaskCompletionSource<int>();

            try
            {
                _AC.Play(null, (CpAVTransport sender, uint InstanceID, CpAVTransport.Enum_TransportPlaySpeed Speed, UPnPInvokeException e, Object _Tag) =>
                    {
                        int result = 0;
                        if (e != null)
                        {
                            if (e.UPNP != null)
                            {
                                result = e.UPNP.ErrorCode;
                            }
                            else
                            {
                                result = UNKNOWN_ERROR;
                            }
                        }

                        tcs.SetResult(result);
                    });
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }

            return tcs.Task.AsAsyncOperation();
        }

        public IAsyncOperation<int> Stop()
        {
            // Follows the same completion rule as Play.
            var tcs = new TaskCompletionSource<int>();
            
            try
            {
                _AC.Stop(null, (CpAVTransport sender, uint InstanceID, UPnPInvokeException e, Object _Tag) =>
                    {
                        int result = 0;
                        if (e != null)
                        {
                            if (e.UPNP != null)
                            {
                                result = e.UPNP.ErrorCode;
                            }
                            else
                            {
                                result = UNKNOWN_ERROR;
                            }
                        }

                        tcs.SetResult(result);
                    });
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }

            return tcs.Task.AsAsyncOperation();
        }

        public IAsyncOperation<int> Pause()
        {
            var tcs = new TaskCompletionSource<int>();
            
            try
            {
                // Without pause support the renderer is not asked, and the result is
                // ACTION_NOT_SUPPORT.
                if (_AC.SupportsPause)
                {
                    _AC.Pause(null, (CpAVTransport sender, uint InstanceID, UPnPInvokeException e, Object _Tag) =>
                        {
                            int result = 0;
                            if (e != null)
                            {
                                if (e.UPNP != null)
                                {
                                    result = e.UPNP.ErrorCode;
                                }
                                else
                                {
                                    result = UNKNOWN_ERROR;
                                }
                            }

                            tcs.SetResult(result);
                        });
                }
                else
                {
                    tcs.SetResult(ACTION_NOT_SUPPORT);
                }
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }

            return tcs.Task.AsAsyncOperation();
        }

        public IAsyncOperation<int> Resume()
        {
            // Not provided: calling it throws at once instead of returning a failed operation.
            throw new NotSupportedException();
        }

        public IAsyncOperation<int> Seek(EnRendererConnectionSeekModeRT inSeekMode, Int32 inTarget)
        {
            var tcs = new TaskCompletionSource<int>();
            
            try
            {
                // inTarget is taken as seconds and sent as a position seek. A renderer without
                // seek support gets no request, and the result is ACTION_NOT_SUPPORT.
                if (_AC.SupportsSeek)
                {
                    _AC.SeekPosition(TimeSpan.FromSeconds(inTarget), null, (CpAVTransport sender, uint InstanceID, CpAVTransport.Enum_A_ARG_TYPE_SeekMode Unit, string Target, UPnPInvokeException e, Object _Tag) =>
                        {
                            int result = 0;
                            if (e != null)
                            {
                                if (e.UPNP != null)
                                {
                                    result = e.UPNP.ErrorCode;
                                }
                                else
                                {
                                    result = UNKNOWN_ERROR;
                                }
                            }

                            tcs.SetResult(result);
                        });
                }
                else
                {
                    tcs.SetResult(ACTION_NOT_SUPPORT);
                }
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }

            return tcs.Task.AsAsyncOperation();
        }

        public IAsyncOperation<int> Next()
        {
            var tcs = new TaskCompletionSource<int>();
            
            try
            {
                // Moves to the next track under the shared result rule; Prev mirrors it with the
                // previous track.
                _AC.NextTrack(null, (CpAVTransport sender, uint InstanceID, UPnPInvokeException e, object _Tag) =>
                    {
                        int result = 0;
                        if (e != null)
                        {
                            if (e.UPNP != null)
                            {
                                result = e.UPNP.ErrorCode;
                            }
                            else
                            {
                                result = UNKNOWN_ERROR;
                            }
                        }

                        tcs.SetResult(result);
                    });
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }

            return tcs.Task.AsAsyncOperation();
        }

        public IAsyncOperation<int> Prev()
        {
            var tcs = new TaskCompletionSource<int>();
            
            try
            {
                _AC.PreviousTrack(null, (CpAVTransport sender, uint InstanceID, UPnPInvokeException e, object _Tag) =>
                    {
                        int result = 0;
                        if (e != null)
                        {
                            if (e.UPNP != null)
                            {
                                result = e.UPNP.ErrorCode;
                            }
                            else
                            {
                                result = UNKNOWN_ERROR;
                            }
                        }

                        tcs.SetResult(result);
                    });
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }

            return tcs.Task.AsAsyncOperation();
        }

        public IAsyncOperation<int> GetPositionInfo()
        {
            var tcs = new TaskCompletionSource<int>();

            try
            {
                _AC.GetPositionInfo(null, (CpAVTransport sender, uint InstanceID, uint Track, String TrackDuration, String TrackMetaData, String TrackURI, String RelTime, String AbsTime, int RelCount, int AbsCount, UPnPInvokeException e, Object _Tag) =>
                    {
                        int result = 0;
                        // Returns the relative position in milliseconds, parsing RelTime as
                        // hours:minutes:seconds with fractional seconds truncated. For example,
                        // 0:01:30.5 gives 0*3600 + 1*60 + 30 = 90, hence 90000. NOT_IMPLEMENTED,
                        // an empty value, or one that does not parse all give 0.
                        if (RelTime != "NOT_IMPLEMENTED" && RelTime != "")
                        {
                            try
                            {
                                DText parser = new DText();
                                parser.ATTRMARK = ":";
                                parser[0] = RelTime;
                                result = (Int32.Parse(parser[1]) * 3600) + (Int32.Parse(parser[2]) * 60) + ((int)Double.Parse(parser[3]));
                                result *= 1000;
                            }
                            catch
                            {
                                // Parsing Error..Do nothing
                            }
                        }

                        tcs.SetResult(result);
                    });
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }

            return tcs.Task.AsAsyncOperation();
        }

        public IAsyncOperation<EnRendererConnectionStatusRT> GetTransportState()
        {
            var tcs = new TaskCompletionSource<EnRendererConnectionStatusRT>();
            
            try
            {
                _AC.GetTransportInfo(null, (CpAVTransport sender, uint InstanceID,
                CpAVTransport.Enum_TransportState CurrentTransportState, CpAVTransport.Enum_TransportStatus CurrentTransportStatus,
                CpAVTransport.Enum_TransportPlaySpeed CurrentSpeed, UPnPInvokeException e, Object _Tag) =>
                    {
                        EnRendererConnectionStatusRT result = EnRendererConnectionStatusRT.UNKNOWN;

                        // Paused recording counts as paused playback and recording counts as
                        // playing; any other state gives UNKNOWN.
                        switch (CurrentTransportState)
                        {
                            case CpAVTransport.Enum_TransportState.NO_MEDIA_PRESENT:
                                result = EnRendererConnectionStatusRT.NO_MEDIA_PRESENT;
                                break;
                            case CpAVTransport.Enum_TransportState.PAUSED_PLAYBACK:
                                result = EnRendererConnectionStatusRT.PAUSED_PLAYBACK;
                                break;
                            case CpAVTransport.Enum_TransportState.PAUSED_RECORDING:
                                result = EnRendererConnectionStatusRT.PAUSED_PLAYBACK;
                                break;
                            case CpAVTransport.Enum_TransportState.PLAYING:
                                result = EnRendererConnectionStatusRT.PLAYING;
                                break;
                            case CpAVTransport.Enum_TransportState.RECORDING:
                                result = EnRendererConnectionStatusRT.PLAYING;
                                break;
                            case CpAVTransport.Enum_TransportState.STOPPED:
                                result = EnRendererConnectionStatusRT.STOPPED;
                                break;
                            case CpAVTransport.Enum_TransportState.TRANSITIONING:
                                result = EnRendererConnectionStatusRT.TRANSITIONING;
                                break;
                            default:
                                result = EnRendererConnectionStatusRT.UNKNOWN;
                                break;
                        }

                        tcs.SetResult(result);
                    });
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }

            return tcs.Task.AsAsyncOperation();
        }

        public IAsyncOperation<EnRendererConnectionPlaymodeRT> GetPlayMode()
        {
            EnRendererConnectionPlaymodeRT result = EnRendererConnectionPlaymodeRT.NORMAL;

            // Read from the connection's cached play mode without asking the renderer, so the
            // operation is already complete when returned. DIRECT_1 and any unlisted mode are
            // reported as NORMAL.
            switch(_AC.CurrentPlayMode)
            {
                case AVConnection.PlayMode.NORMAL:
                    result = EnRendererConnectionPlaymodeRT.NORMAL;
                    break;

                case AVConnection.PlayMode.INTRO:
                    result = EnRendererConnectionPlaymodeRT.INTRO;
                    break;

                case AVConnection.PlayMode.DIRECT_1:
                    result = EnRendererConnectionPlaymodeRT.NORMAL;
                    break;

                case AVConnection.PlayMode.SHUFFLE:
                    result = EnRendererConnectionPlaymodeRT.SHUFFLE;
                    break;

                case AVConnection.PlayMode.RANDOM:
                    result = EnRendererConnectionPlaymodeRT.RANDOM;
                    break;

                case AVConnection.PlayMode.REPEAT_ONE:
                    result = EnRendererConnectionPlaymodeRT.REPEATONE;
                    break;

                case AVConnection.PlayMode.REPEAT_ALL:
                    result = EnRendererConnectionPlaymodeRT.REPEATALL;
                    break;
            }

            var tcs = new TaskCompletionSource<EnRendererConnectionPlaymodeRT>();
            tcs.SetResult(result);
            return tcs.Task.AsAsyncOperation();
        }

        public IAsyncOperation<int> SetPlayMode(EnRendererConnectionPlaymodeRT inMode)
        {
            AVConnection.PlayMode mode = AVConnection.PlayMode.NORMAL;

            // Each app mode maps to its AVConnection counterpart, and any value not listed is sent
            // as NORMAL.
            switch(inMode)
            {
                case EnRendererConnectionPlaymodeRT.NORMAL:
                    mode = AVConnection.PlayMode.NORMAL;
                    break;

                case EnRendererConnectionPlaymodeRT.SHUFFLE:
                    mode = AVConnection.PlayMode.SHUFFLE;
                    break;

                case EnRendererConnectionPlaymodeRT.REPEATONE:
                    mode = AVConnection.PlayMode.REPEAT_ONE;
                    break;

                case EnRendererConnectionPlaymodeRT.REPEATALL:
                    mode = AVConnection.PlayMode.REPEAT_ALL;
                    break;

                case EnRendererConnectionPlaymodeRT.RANDOM:
                    mode = AVConnection.PlayMode.RANDOM;
                    break;

                case EnRendererConnectionPlaymodeRT.INTRO:
                    mode = AVConnection.PlayMode.INTRO;
                    break;
            }

            var tcs = new TaskCompletionSource<int>();

            try
            {
                _AC.SetPlayMode(mode, null, (CpAVTransport sender, uint nstanceID, CpAVTransport.Enum_CurrentPlayMode NewPlayMode, UPnPInvokeException e, object _Tag) =>
                    {
                        int result = 0;
                        if (e != null)
                        {
                            if (e.UPNP != null)
                            {
                                result = e.UPNP.ErrorCode;
                            }
                            else
                            {
                                result = UNKNOWN_ERROR;
                            }
                        }

                        tcs.SetResult(result);
                    });
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }

            return tcs.Task.AsAsyncOperation();
        }

        public IAsyncOperation<int> SelectPreset(String inPresetName)
        {
            // Not provided: calling it throws NotSupportedException at once.
            throw new NotSupportedException();
        }

        public IAsyncOperation<int> SetVolume(Int32 inVolume)
        {
            var tcs = new TaskCompletionSource<int>();

            try
            {
                // Sets the Master channel. In the default unchecked context the cast to UInt16
                // wraps, so 70000 becomes 4464 and -1 becomes 65535.
                _AC.SetVolume("Master", (UInt16)inVolume, null, (sender, InstanceID, Channel, DesiredVolume, e, _Tag) =>
                    {
                        int result = 0;
                        if (e != null)
                        {
                            if (e.UPNP != null)
                            {
                                result = e.UPNP.ErrorCode;
                            }
                            else
                            {
                                result = UNKNOWN_ERROR;
                            }
                        }

                        tcs.SetResult(result);
                    });
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }

            return tcs.Task.AsAsyncOperation();
        }

        public IAsyncOperation<int> GetVolume()
        {
            var tcs = new TaskCompletionSource<int>();
            // Returns the connection's stored master volume without sending a request to the
            // renderer.
            tcs.SetResult(_AC.MasterVolume);
            return tcs.Task.AsAsyncOperation();
        }

        public IAsyncOperation<int> SetMute(bool inState)
        {
            var tcs = new TaskCompletionSource<int>();
            
            try
            {
                // Follows the same result rule as the other transport calls.
                _AC.Mute(inState, null, (sender, InstanceID, Channel, DesiredMute, e, _Tag) =>
                    {
                        int result = 0;
                        if (e != null)
                        {
                            if (e.UPNP != null)
                            {
                                result = e.UPNP.ErrorCode;
                            }
                            else
                            {
                                result = UNKNOWN_ERROR;
                            }
                        }

                        tcs.SetResult(result);
                    });
            }
            catch (Exception ex)
            {
                tcs.TrySetException(ex);
            }

            return tcs.Task.AsAsyncOperation();
        }

        public IAsyncOperation<bool> GetMute()
        {
            var tcs = new TaskCompletionSource<bool>();
            // Returns the stored mute state without asking the renderer.
            tcs.SetResult(_AC.IsMute);
            return tcs.Task.AsAsyncOperation();
        }

        #endregion
    }
}
