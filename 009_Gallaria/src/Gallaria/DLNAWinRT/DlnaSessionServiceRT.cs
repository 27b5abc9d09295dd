/*
 * Keeps one WebSocket session to a UPnP device open and exchanges UTF-8 text events over it, with
 * a heartbeat on a timer that closes the session after too many missed replies. OpenSession runs
 * SetupTransport on a pool thread; SetupTransport connects the socket, resets the missed-reply
 * count and arms HeartbeatTimer. Each timer expiry sends a heartbeat and re-arms the timer with a
 * shorter interval, until a reply resets the count or the limit closes the session. Incoming
 * messages are parsed by DlnaTrueDroidParserRT: peer heartbeats are echoed back as replies,
 * replies reset the count, and every other message goes to OnSessionEvent or to a queue read by
 * GetBackgroundSessionEvent. The socket field doubles as the "session open" flag and, with the
 * queue, is guarded by lock(this).
 */
using System;
using System.Collections.Concurrent;
using System.Linq;
using System.Runtime.InteropServices.WindowsRuntime;
using System.Text;
using System.Threading.Tasks;
using OpenSource.Utilities;
using OpenSource.UPnP;
using Windows.Foundation;
using Windows.Networking.Sockets;
using Windows.Storage.Streams;

namespace Gallaria.DLNAWinRT
{
    /// <summary>
    /// Raised with either a code from DlnaSessionCloseCodeRT or the close code and reason that the
    /// socket's Closed event reports.
    /// </summary>
    public delegate void OnSessionClosedHandler(ushort code, string reason);
    /// <summary>
    /// Receives every parsed message except heartbeats and heartbeat replies, which the service
    /// handles itself.
    /// </summary>
    public delegate void OnSessionEventHandler(SessionEventArgs args);

    /// <summary>
    /// Close codes passed to CloseSession and OnSessionClosed; all lie in the 4000–4999 range that
    /// the WebSocket protocol leaves to applications.
    /// </summary>
    public sealed class DlnaSessionCloseCodeRT
    {
        public const ushort SESSION_MANUALLY_DISCONNECT = 4000;
        /// <summary>
        /// Used when the heartbeat gives up after MAX_MISSING_HEARTBEAT_REPLY unanswered
        /// heartbeats.
        /// </summary>
        public const ushort SESSION_CONNECTION_BROKEN = 4101;
        public const ushort SESSION_ALREADY_OPENED = 4102;
        /// <summary>
        /// Used by Dispose and when a received message cannot even be read.
        /// </summary>
        public const ushort SESSION_CONNECTION_UNKNOWN = 4200;
    }

    internal sealed class DlnaSessionServiceRT : IDlnaSessionServiceRT, IDisposable
    {
        const bool _verbose = true;
        /// <summary>
        /// A heartbeat is sent only while fewer than this many are unanswered; at this count the
        /// next timer expiry closes the session instead.
        /// </summary>
        const int MAX_MISSING_HEARTBEAT_REPLY = 3;
        const bool ENABLE_SESSION_CONNECTION_DETECT = true;

        /// <summary>
        /// Timer intervals indexed by the missed-reply count minus one, clamped to the array:
        /// counts 0 and 1 give 20, 2 gives 5, and 3 or more give 1, so checks speed up once replies
        /// go missing.
        /// </summary>
        private static readonly int[] HEATBEAT_INTERVAL = { 20, 5, 1};
        private UPnPDevice MainDevice;
        private Uri SessionUri;
        
        /// <summary>
        /// Non-null from the start of a connect attempt until DisposeSocketAndChannel runs;
        /// IsSessionOpened and SetupTransport treat it as the open flag.
        /// </summary>
        private MessageWebSocket SessionMessageWebSocket;
        private ControlChannelTrigger SessionControlChannel;
        /// <summary>
        /// Receives events only when MetroLinkRunAsBackground is set and SessionControlChannel
        /// exists; it is replaced with a fresh queue on every connect.
        /// </summary>
        private ConcurrentQueue<SessionEventArgs> BackgroundSessionEventsQueue;
        
        private LifeTimeMonitor HeartbeatTimer;
        /// <summary>
        /// volatile because the timer callback increments it and the socket's receive callback
        /// resets it to zero.
        /// </summary>
        private volatile int MissingHeartbeatReplyCount;

        /// <summary>
        /// Only computes the session URI and wires up the heartbeat timer; no connection is made
        /// until OpenSession is called.
        /// </summary>
        public DlnaSessionServiceRT(UPnPDevice Device)
        {
            MainDevice = Device;
            SessionUri = GetSessionUri(Device);
            BackgroundSessionEventsQueue = new ConcurrentQueue<SessionEventArgs>();
            MetroLinkRunAsBackground = false;

            HeartbeatTimer = new LifeTimeMonitor();
            HeartbeatTimer.OnExpired += new LifeTimeMonitor.LifeTimeHandler(HeartbeatHandler);
            MissingHeartbeatReplyCount = 0;
        }

        /// <summary>
        /// Worked trace: after connect the count is 0, so the index is max(0,-1)=0 and the interval
        /// is 20; at count 2 the index is 1 and the interval is 5; at count 3 the index is 2 and
        /// the interval is 1, and higher counts stay clamped at index 2.
        /// </summary>
        private int GetHeartbeatInterval()
        {
            var heartbeatIntervalIndex = Math.Min(HEATBEAT_INTERVAL.Length - 1, Math.Max(0, MissingHeartbeatReplyCount - 1));
            return HEATBEAT_INTERVAL[heartbeatIntervalIndex];
        }

        /// <summary>
        /// Each expiry both sends and reschedules, so the heartbeat keeps itself going; the early
        /// return when no socket exists is what stops it once the session is gone.
        /// </summary>
        private void HeartbeatHandler(LifeTimeMonitor sender, object obj)
        {
            if (!IsSessionOpened())
            {
                return;
            }

            // Example with no replies: successive expiries send heartbeats as the count goes 0→1
            // (next in 20), 1→2 (next in 5) and 2→3 (next in 1); the fourth expiry sees 3 and
            // closes the session with SESSION_CONNECTION_BROKEN.
            if (MissingHeartbeatReplyCount < MAX_MISSING_HEARTBEAT_REPLY)
            {
                SessionEventArgs args = new SessionEventArgs();
                args.EventType = SessionEventArgs.EVENT_TYPE_HEARTBEAT;
                HeartbeatEvent a = new HeartbeatEvent();

                // In theory uptime should be a better to illustrate a RTD (round trip delay) of the heatbeat in case
                // the clock on the device is out of sync. However, uptimeMillis are usually counted from boot. Result a Int32+ positive or a Int64 negative value.
                // DateTime class has a max size of Int64, so a concurrent machine and a mobile can have a heartbeatid mismatch.
                // In short, the challenge here is to find a magic value for two devices to syncronize heartbeat without careing about time zone.
                a.HeartbeatId = a.HeartbeatTime = DateTime.Now.Ticks;
                args.EventArgs = a;
                SendSessionEvent(args);
                // Counted before any reply can arrive; a HEARTBEAT_REPLY seen in the receive
                // handler sets it back to zero.
                MissingHeartbeatReplyCount++;
                HeartbeatTimer.Add(this, GetHeartbeatInterval());
            }
            else
            {
                EventLogger.Log("!!!MissingHeartbeatReply reach to max. auto assume connection is broken!!!!!");
                // CloseSession does not raise OnSessionClosed, so the event is raised explicitly
                // below.
                CloseSession(DlnaSessionCloseCodeRT.SESSION_CONNECTION_BROKEN, string.Empty);

                if (OnSessionClosed != null)
                {
                    this.OnSessionClosed(DlnaSessionCloseCodeRT.SESSION_CONNECTION_BROKEN, string.Empty);
                }
            }
        }

        private Uri GetSessionUri(UPnPDevice device)
        {
            var sessionUrl = device.GetCustomFieldFromDescription("SessionURL", "http://www.gallaria.co.jp/pConnect");
            if (!string.IsNullOrEmpty(sessionUrl))
            {
                return new Uri(sessionUrl + "?udn=" + device.UniqueDeviceName);
            }
            else
            {
                Uri locationUrl = new Uri(device.LocationURL);
                return new Uri("ws://" + locationUrl.Host + ":" + locationUrl.Port + "/session" + "?udn=" + device.UniqueDeviceName); // websocket
            }
        }

        /// <summary>
        /// Closing first makes the heartbeat callback return at once from then on, since the socket
        /// is gone; the timer is then emptied and unsubscribed. Unsubscribing with a newly created
        /// delegate works because delegates compare equal by target and method.
        /// </summary>
        public void Dispose()
        {
            CloseSession(DlnaSessionCloseCodeRT.SESSION_CONNECTION_UNKNOWN, "");
            HeartbeatTimer.Clear();
            HeartbeatTimer.OnExpired -= new LifeTimeMonitor.LifeTimeHandler(HeartbeatHandler);
        }

        public event OnSessionClosedHandler OnSessionClosed;

        public event OnSessionEventHandler OnSessionEvent;

        /// <summary>
        /// Blocks the calling pool thread on the async connect, so that SetupTransport keeps the
        /// whole attempt inside its lock.
        /// </summary>
        private bool OpenSessionWithControlChannelTrigger()
        {
            return OpenSessionWithCCTHelper().Result;
        }


        /// <summary>
        /// Creates and connects only a MessageWebSocket; SessionControlChannel is left as it is.
        /// The socket is stored and its handlers attached before ConnectAsync, so after a failure
        /// the field is still set and SetupTransport must dispose it. Connect errors are logged and
        /// reported as false rather than thrown.
        /// </summary>
        private async Task<bool> OpenSessionWithCCTHelper()
        {
            bool success = false;

            // Opening a new session throws away any background events still queued from an earlier
            // one.
            this.BackgroundSessionEventsQueue = new ConcurrentQueue<SessionEventArgs>();

            this.SessionMessageWebSocket = new MessageWebSocket();
            this.SessionMessageWebSocket.Closed += new TypedEventHandler<Windows.Networking.Sockets.IWebSocket, Windows.Networking.Sockets.WebSocketClosedEventArgs>(this.SessionMessageWebSocket_Closed);
            this.SessionMessageWebSocket.MessageReceived += new TypedEventHandler<MessageWebSocket, MessageWebSocketMessageReceivedEventArgs>(this.SessionMessageWebSocket_MessageReceived);

            this.SessionMessageWebSocket.Control.MessageType = SocketMessageType.Utf8;

            try
            {
                await SessionMessageWebSocket.ConnectAsync(SessionUri);
                success = true;
                EventLogger.Log("Connected");
            }
            catch (Exception ex)
            {
                EventLogger.Log("RegisterWithCCTHelper Task failed with: " + ex.Message);
            }

            return success;
        }


        /// <summary>
        /// Returns true only when this call opened a new connection; if a socket already exists it
        /// does nothing and returns false. On success the missed-reply count is reset and the first
        /// heartbeat is armed.
        /// </summary>
        private bool SetupTransport()
        {
            bool connectionSuccessful = false;
            // Only one connection per application session is supported
            lock (this)
            {
                if (this.SessionMessageWebSocket == null)
                {
                    connectionSuccessful = this.OpenSessionWithControlChannelTrigger();
                    if (!connectionSuccessful)
                    {
                        EventLogger.Log("Failed to sign on and connect");
                        this.DisposeSocketAndChannel();
                        return connectionSuccessful;
                    }
                    else
                    {
                        this.MissingHeartbeatReplyCount = 0;
                        this.HeartbeatTimer.Add(this, GetHeartbeatInterval());
                    }
                }
            }

            return connectionSuccessful;
        }

        /// <summary>
        /// Runs the blocking SetupTransport on the thread pool and wraps the result as a WinRT
        /// IAsyncOperation.
        /// </summary>
        public IAsyncOperation<bool> OpenSession()
        {
            EventLogger.Log("OpenSession");

            Task<bool> operationTask = Task.Run(() =>
            {
                return this.SetupTransport();
            });
            return operationTask.AsAsyncOperation();
        }

        /// <summary>
        /// Sets each field to null after disposing it, so repeated calls from CloseSession, the
        /// Closed handler and a failed connect do no harm.
        /// </summary>
        private void DisposeSocketAndChannel()
        {
            lock (this)
            {
                // Close the semi-permanent connection
                if (SessionMessageWebSocket != null)
                {
                    SessionMessageWebSocket.Dispose();
                    SessionMessageWebSocket = null;
                }

                if (SessionControlChannel != null)
                {
                    SessionControlChannel.Dispose();
                    SessionControlChannel = null;
                }
            }
        }

        /// <summary>Invoked if socket was closed by either the network or the server</summary>
        /// <param name="sender">The socket over which the message was received</param>
        /// <param name="args">The event args</param>
        private void SessionMessageWebSocket_Closed(IWebSocket sender, WebSocketClosedEventArgs args)
        {
            try
            {
                // Disposing here makes IsSessionOpened false, which stops the heartbeat at its
                // next expiry.
                DisposeSocketAndChannel();
                if (this.OnSessionClosed != null)
                {
                    this.OnSessionClosed(args.Code, args.Reason);
                }
            }
            catch (Exception ex)
            {
                EventLogger.Log(ex);
            }
        }

        /// <summary>Invoked when a text-based message is received over a MessageWebSocket</summary>
        /// <param name="sender">The socket over which the message was received</param>
        /// <param name="args">The event args</param>
        private void SessionMessageWebSocket_MessageReceived(MessageWebSocket sender, MessageWebSocketMessageReceivedEventArgs args)
        {
            try
            {
                // Only one ReadAsync of at most 4096 bytes is issued, with Partial so it completes
                // with whatever has arrived; only those bytes are decoded as the message, in the
                // Completed callback.
                IInputStream reader = args.GetDataStream();
                var dataBuffer = new Windows.Storage.Streams.Buffer(4096);
                reader.ReadAsync(dataBuffer, 4096, InputStreamOptions.Partial).Completed = (asyncAction, asyncStatus) =>
                {
                    switch (asyncStatus)
                    {
                        case (AsyncStatus.Canceled):
                            break;
                        case (AsyncStatus.Error):
                        // Error falls into the same branch; GetResults then throws and the catch
                        // below logs it.
                        case (AsyncStatus.Completed):

                            try
                            {
                                IBuffer buffer = asyncAction.GetResults();

                                var textReader = DataReader.FromBuffer(buffer);
                                textReader.UnicodeEncoding = Windows.Storage.Streams.UnicodeEncoding.Utf8;
                                string message = textReader.ReadString(textReader.UnconsumedBufferLength);
                                EventLogger.Log("OnSessionEvent: " + message);

                                // A null result, meaning the parser built no event from the
                                // message, is dropped without further action.
                                SessionEventArgs args1 = DlnaTrueDroidParserRT.BuildEventArgs(message);
                                if (args1 != null)
                                {
                                    // A heartbeat started by the peer is answered by echoing its
                                    // payload unchanged as a HEARTBEAT_REPLY, so the peer can
                                    // match the id to its own heartbeat.
                                    if (args1.EventType == SessionEventArgs.EVENT_TYPE_HEARTBEAT
                                            && this.SessionMessageWebSocket != null)
                                    {
                                        try
                                        {
                                            SessionEventArgs args2 = new SessionEventArgs();
                                            args2.EventType = SessionEventArgs.EVENT_TYPE_HEARTBEAT_REPLY;
                                            args2.EventArgs = args1.EventArgs;

                                            string data = DlnaTrueDroidParserRT.GenerateEventArgs(args2);
                                            byte[] buff = Encoding.UTF8.GetBytes(data);

                                            EventLogger.Log("ReplyEvent: " + message);
                                            // The write is not awaited; its outcome is only
                                            // logged, so a failed reply leaves this session
                                            // untouched.
                                            SessionMessageWebSocket.OutputStream.WriteAsync(buff.AsBuffer()).Completed = (writerAsyncAction, writerAsyncStatus) =>
                                            {
                                                EventLogger.Log("Reply operation status:  " + writerAsyncStatus.ToString());
                                                switch (writerAsyncStatus)
                                                {
                                                    case (AsyncStatus.Canceled):
                                                        break;
                                                    case (AsyncStatus.Error):
                                                        break;
                                                    case (AsyncStatus.Completed):
                                                        break;
                                                };
                                            };
                                        }
                                        catch (Exception ex)
                                        {
                                            EventLogger.Log("Reply operation failed:  " + ex.Message);
                                        }
                                    }
                                    else if (args1.EventType == SessionEventArgs.EVENT_TYPE_HEARTBEAT_REPLY)
                                    {
                                        // Any reply, whatever id it carries, counts as proof that
                                        // the link is alive and restores the longest interval for
                                        // the next heartbeat.
                                        this.MissingHeartbeatReplyCount = 0;
                                    }
                                    else
                                    {
                                        FireSessionEvent(args1);
                                    }
                                }
                            }
                            catch (Exception ex)
                            {
                                EventLogger.Log("Read operation failed:  " + ex.Message);
                            }

                            break;
                    }
                };
            }
            catch (Exception ex)
            {
                // Reached only when the read could not even be started; the session is then closed
                // with SESSION_CONNECTION_UNKNOWN and OnSessionClosed is raised, each inside a
                // guard so this handler does not throw back into the socket.
                EventLogger.Log(ex);
                try
                {
                    CloseSession(DlnaSessionCloseCodeRT.SESSION_CONNECTION_UNKNOWN, string.Empty);

                    if (this.OnSessionClosed != null)
                    {
                        this.OnSessionClosed(DlnaSessionCloseCodeRT.SESSION_CONNECTION_UNKNOWN, string.Empty);
                    }
                }
                catch (Exception exx)
                {
                    EventLogger.Log(exx);
                }
            }
        }

        /// <summary>
        /// Sends the close frame when a socket exists, ignoring any exception from Close, and
        /// disposes in either case; it does not raise OnSessionClosed.
        /// </summary>
        public void CloseSession(ushort code, string reason)
        {
            if (this.SessionMessageWebSocket != null)
            {
                try
                {
                    this.SessionMessageWebSocket.Close(code, reason);
                }
                catch
                {
                }
            }
            this.DisposeSocketAndChannel();
        }

        /// <summary>
        /// A null socket or null args sends nothing, and errors from serializing or writing are
        /// logged instead of faulting the returned action.
        /// </summary>
        public IAsyncAction SendSessionEvent(SessionEventArgs args)
        {
            Task operationTask = Task.Run(async () =>
            {
                try
                {
                    if (this.SessionMessageWebSocket != null && args != null)
                    {
                        string data = DlnaTrueDroidParserRT.GenerateEventArgs(args);
                        byte[] buff = Encoding.UTF8.GetBytes(data);
                        EventLogger.Log("SendSessionEvent: " + data);
                        await this.SessionMessageWebSocket.OutputStream.WriteAsync(buff.AsBuffer());
                    }
                }
                catch (Exception ex)
                {
                    EventLogger.Log(ex);
                }
            });

            return operationTask.AsAsyncAction();
        }

        private void FireSessionClosedEvent(ushort code, string reason)
        {
            if (!MetroLinkRunAsBackground && this.OnSessionClosed != null)
            {
                this.OnSessionClosed(code, reason);
            }
        }

        /// <summary>
        /// Events are queued only when background mode is on and a control channel is registered;
        /// otherwise they go to OnSessionEvent, and with no subscriber they are dropped.
        /// </summary>
        private void FireSessionEvent(SessionEventArgs args)
        {
            if (this.MetroLinkRunAsBackground && this.SessionControlChannel != null)
            {
                BackgroundSessionEventsQueue.Enqueue(args);
            }
            else if (this.OnSessionEvent != null)
            {
                this.OnSessionEvent(args);
            }
        }

        /// <summary>
        /// Also true while a connect is still in progress, because the socket field is assigned
        /// before ConnectAsync.
        /// </summary>
        public bool IsSessionOpened()
        {
            return SessionMessageWebSocket != null;
        }

        public bool IsSessionControlChannelRegistered()
        {
            return SessionControlChannel != null;
        }

        /// <summary>
        /// Chooses queueing over raising OnSessionEvent in FireSessionEvent; the constructor sets
        /// it to false.
        /// </summary>
        public bool MetroLinkRunAsBackground
        {
            get;
            set;
        }

        /// <summary>
        /// Returns null when the queue is empty; lock(this) keeps the read from racing with the
        /// queue being replaced on connect.
        /// </summary>
        public SessionEventArgs GetBackgroundSessionEvent()
        {
            SessionEventArgs args = null;
            lock (this)
            {
                if (BackgroundSessionEventsQueue != null)
                {
                    BackgroundSessionEventsQueue.TryDequeue(out args);
                }
            }
            return args;
        }
    }
}
