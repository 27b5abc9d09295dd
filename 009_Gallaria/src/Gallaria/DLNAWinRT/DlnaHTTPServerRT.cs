/*
 * Serves published local StorageFiles over HTTP to UPnP/DLNA peers through a MiniWebServer bound
 * to the given host and port. PublishLocalFile stores a file under a numeric ID taken from its
 * path hash and returns a URL whose first path segment is that ID; UnPublishLocalFile removes it.
 * Each request arrives in ReceiveSink, which accepts only GET and HEAD, finds the file by that
 * first segment, and passes it to LocalFileReceiveSink. There CheckAndBuildHeader turns any Range
 * header into byte ranges and a 206, 200 or 416 header, and the file is streamed through a
 * RandomAccessFile with the session closed once the stream is done. Both lookup dictionaries are
 * guarded by one lock on FileTable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using OpenSource.UPnP;
using OpenSource.UPnP.AV;
using OpenSource.UPnP.AV.CdsMetadata;
using OpenSource.Utilities;
using Windows.UI.Xaml.Media.Imaging;
using Windows.Networking;
using Windows.Storage;
using Windows.Storage.FileProperties;
using Windows.Foundation;

namespace Gallaria.DLNAWinRT
{
    public sealed class DlnaHTTPServerRT : IDisposable
    {

        /// <summary>
        /// Keyed by the same ID as FileInfoTable; the two are always written and removed together
        /// under the FileTable lock.
        /// </summary>
        private IDictionary<string, StorageFile> FileTable = new Dictionary<string, StorageFile>();
        private IDictionary<string, BasicProperties> FileInfoTable = new Dictionary<string, BasicProperties>();
        /// <summary>
        /// Read back from the server after binding, and used both in published URLs and in the HOST
        /// response header.
        /// </summary>
        private IPEndPoint Local;
        private MiniWebServer MWS;

        public DlnaHTTPServerRT(HostName host, string servicePort)
        {
            MWS = new MiniWebServer(new IPEndPoint(host, servicePort));
            MWS.OnReceive += new MiniWebServer.HTTPReceiveHandler(ReceiveSink);
            Local = MWS.LocalIPEndPoint;
        }

        ~DlnaHTTPServerRT()
        {
            // Runs Dispose from the finalizer; because Dispose nulls MWS, a second call does
            // nothing.
            Dispose();
        }

        public void Dispose()
        {
            try
            {
                if (MWS != null)
                {
                    MWS.Dispose();
                    MWS = null;
                }
            }
            catch (Exception e)
            {

            }
        }

        /// <summary>
        /// Returns the response header; RNG stays null unless a valid Range header was parsed, and
        /// a 416 reply returns early without the HOST, Server and Date tags.
        /// </summary>
        private HTTPMessage CheckAndBuildHeader(out HTTPSession.Range[] RNG, HTTPMessage request, HTTPSession WebSession, string contentType, long totalLength)
        {
            HTTPMessage mout = new HTTPMessage();
            mout.ContentType = contentType;
            mout.OverrideContentLength = true;
            RNG = null;

            if (request.GetTag("Range") != "")
            {
                // Parse Range Header
                long tlen, start;

                List<HTTPSession.Range> RNGS = new List<HTTPSession.Range>();
                DText P = new DText();
                P.ATTRMARK = "=";
                P.MULTMARK = ",";
                P.SUBVMARK = "-";
                P[0] = request.GetTag("Range");
                // Here tlen holds the first byte offset and start the last. With totalLength 1000:
                // "bytes=0-499" gives 0..499, "bytes=500-" gives 500..999, and "bytes=-200" gives
                // 800..999.
                for (int rngid = 1; rngid <= P.DCOUNT(2); ++rngid)
                {
                    if (P[2, rngid, 1] == "")
                    {
                        start = long.Parse(P[2, rngid, 2].Trim());
                        tlen = System.Math.Max(0, totalLength - start);
                        start = totalLength - 1;
                    }
                    else
                        if (P[2, rngid, 2] == "")
                        {
                            tlen = long.Parse(P[2, rngid, 1].Trim());
                            start = totalLength - 1;
                        }
                        else
                        {
                            tlen = long.Parse(P[2, rngid, 1].Trim());
                            start = long.Parse(P[2, rngid, 2].Trim());
                        }
                    // A last offset beyond the end is clamped to the final byte, so "bytes=0-5000"
                    // on 1000 bytes serves 0..999.
                    if (start >= totalLength)
                    {
                        start = totalLength - 1;
                    }
                    // Rejects a negative or out-of-range first offset or a last offset below the
                    // first; with totalLength 0 every range fails here.
                    if (tlen < 0 || tlen >= totalLength || start < tlen)
                    {
                        mout = new HTTPMessage();
                        mout.StatusCode = 416;
                        mout.StatusData = "Invalid Range";
                        return mout;
                    }

                    // HTTPSession.Range takes a first offset and a length; 0..499 becomes (0,
                    // 500).
                    RNGS.Add(new HTTPSession.Range(tlen, 1 + start - tlen));
                }

                RNG = RNGS.ToArray();

                // HTTP/1.x 206 Partial Content
                mout.StatusCode = 206;
                mout.StatusData = "Partial Content";
            }
            else
            {
                // HTTP/1.x 200 OK
                mout.StatusCode = 200;
                mout.StatusData = "OK";

                // With a known size Content-Length is sent; a size of 0 falls back to chunked
                // transfer encoding.
                if (totalLength > 0)
                {
                    mout.AddTag("Content-Length", totalLength.ToString());
                }
                else
                {
                    mout.AddTag("Transfer-Encoding", "Chunked");
                }
            }
            mout.AddTag("HOST", Local.Address.ToString() + ":" + Local.Port.ToString());
            mout.AddTag("Server", "Windows/6.2 UPnP/1.0 DLNADOC/1.50 GallariaStack/1.0");

            mout.AddTag("Date", Utils.CurrentTimeRFC1123String());
            return mout;
        }

        //
        // Get Session File
        //
        private void GetSessionFileInfo(string DirectiveObj, out StorageFile f, out BasicProperties bp)
        {
            f = null;
            bp = null;
            string ID = DirectiveObj;

            // Strip leading slash and anything after the ID
            if (ID.Length > 0 && ID[0] == '/')
                ID = ID.Substring(1, ID.Length - 1);
            // Only the first path segment is the ID, so "/12345/photo.jpg" and "/12345?x" both
            // resolve to "12345".
            if (ID.IndexOf("/") != -1)
                ID = ID.Substring(0, ID.IndexOf("/"));
            if (ID.IndexOf("?") != -1)
                ID = ID.Substring(0, ID.IndexOf("?"));

            lock (FileTable)
            {
                if (FileTable.ContainsKey(ID))
                {
                    f = FileTable[ID];
                    bp = FileInfoTable[ID];
                }
            }
        }

        /// <summary>
        /// Releases the file stream and then closes the session; this is what ends the connection
        /// after a file is sent.
        /// </summary>
        private void DoneSink(HTTPSession sender, Stream S)
        {
            sender.CloseStreamObject(S);
            sender.Close();
        }

        //
        // Sends the Local file called f
        //
        private void LocalFileReceiveSink(HTTPMessage request, HTTPSession WebSession, StorageFile f, BasicProperties bp)
        {
            HTTPSession.Range[] rng;
            // Build default header
            HTTPMessage mout = CheckAndBuildHeader(out rng, request, WebSession, f.ContentType, (long)bp.Size);

            // Reading stops before any reply, so each connection serves a single request.
            WebSession.StopReading();
            // HEAD requests and error headers such as 416 are sent without a body, and the
            // connection is closed.
            if ((request.Directive == "HEAD") || (mout.StatusCodeIsOk() == false))
            {
                EventLogger.Log("DlnaHTTPServerRT.Send:" + mout.StringPacket);
                // Wasn't an Ok Status Code, or it was a HEAD Request
                mout.AddTag("Connection", "Close");
                WebSession.Send(mout);
                return;
            }

            // Create a Random Access Abstraction for the File, 
            // and send it down the wire
            Stream WebFile = new RandomAccessFile(f, FileAccessMode.Read);
            // Both HTTP versions get Connection: Close and the DoneSink close-on-completion
            // handler.
            if (request.Version == "1.0")
            {
                mout.AddTag("Connection", "Close");
                WebSession.OnStreamDone += new HTTPSession.StreamDoneHandler(DoneSink);
            }
            else
            {
                mout.AddTag("Connection", "Close");
                WebSession.OnStreamDone += new HTTPSession.StreamDoneHandler(DoneSink);
            }

            // A null range array sends the whole file; otherwise only the parsed ranges are sent.
            WebSession.SendStreamObject(WebFile, rng, mout);
        }

        //
        // Delegate for When a Request for an Object is Received
        //
        private void ReceiveSink(HTTPMessage request, HTTPSession WebSession)
        {
            EventLogger.Log("DlnaHTTPServerRT.ReceiveSink:" + request.StringPacket);

            HTTPMessage mout = new HTTPMessage();
            // Any method other than GET or HEAD is answered with status 500.
            if ((request.Directive != "HEAD") && (request.Directive != "GET"))
            {
                // Setup the Error
                mout.StatusCode = 500;
                mout.StatusData = "Not implemented";
            }
            else
            {
                // Lookup Resource in Cache
                try
                {
                    StorageFile f; BasicProperties bp;
                    GetSessionFileInfo(request.DirectiveObj, out f, out bp);

                    // An unpublished ID, or any exception during lookup, ends in a 404 reply.
                    if ((f != null) && (bp != null))
                    {
                        LocalFileReceiveSink(request, WebSession, f, bp);
                        return;
                    }
                    mout.StatusCode = 404;
                    mout.StatusData = "Not Found";
                }
                catch (Exception e)
                {
                    mout.StatusCode = 404;
                    mout.StatusData = "Not Found";
                }
            }
            WebSession.Send(mout);
        }

        public string PublishLocalFile(StorageFile f, BasicProperties bp)
        {
            // The ID depends only on the path's hash, so publishing the same path again replaces
            // its entry and returns the same URL; the name and extension after the ID serve only
            // to make the URL readable.
            string ID = System.Math.Abs(f.Path.GetHashCode()).ToString();
            string url = "http://" + Local.Address.ToString() + ":" + Local.Port.ToString() + "/"
                    + ID + "/" + f.DisplayName + f.FileType;

            lock (FileTable)
            {
                FileTable[ID] = f;
                FileInfoTable[ID] = bp;
            }
            return url;
        }

        public void UnPublishLocalFile(StorageFile f)
        {
            // Rebuilds the ID the same way as PublishLocalFile, so the path must match the
            // published one exactly; removing an unknown ID does nothing.
            string ID = System.Math.Abs(f.Path.GetHashCode()).ToString();

            lock (FileTable)
            {
                FileTable.Remove(ID);
                FileInfoTable.Remove(ID);
            }
        }
    }
}
