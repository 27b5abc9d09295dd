// Part of the small replacement of the UPnP stack (stubs/UPnP), written from 009's callers: the HTTP pieces
// (HTTPMessage, HTTPSession with ranges and chunked bodies, MiniWebServer, IPEndPoint) over TcpListener sockets.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using OpenSource.Utilities;

namespace OpenSource.UPnP
{
    /// <summary>A host and port; HostName is the host text, Address the same host as a Windows.Networking.HostName.</summary>
    public partial class IPEndPoint
    {
        public IPEndPoint(Windows.Networking.HostName host, string port)
            : this(host.CanonicalName, string.IsNullOrEmpty(port) ? 0 : int.Parse(port, CultureInfo.InvariantCulture))
        {
        }

        public IPEndPoint(Windows.Networking.HostName host, int port)
            : this(host.CanonicalName, port)
        {
        }

        internal IPEndPoint(string host, int port)
        {
            HostName = host;
            Port = port;
        }

        public string HostName { get; private set; }
        public int Port { get; private set; }
        public Windows.Networking.HostName Address { get { return new Windows.Networking.HostName(HostName); } }
    }

    /// <summary>One HTTP request or response: start line, headers (tags) and body.</summary>
    public partial class HTTPMessage
    {
        public string Directive = "";
        public string DirectiveObj = "";
        public string Version = "1.1";
        public int StatusCode = 200;
        public string StatusData = "OK";
        /// <summary>When true, the packet carries only the Content-Length a tag gives; otherwise the body's length.</summary>
        public bool OverrideContentLength = false;
        public byte[] BodyBuffer = new byte[0];
        private readonly List<KeyValuePair<string, string>> Tags = new List<KeyValuePair<string, string>>();

        private int IndexOf(string tag)
        {
            for (int i = 0; i < Tags.Count; ++i)
                if (string.Equals(Tags[i].Key, tag, StringComparison.OrdinalIgnoreCase)) return i;
            return -1;
        }

        /// <summary>Sets a header, replacing one of the same name.</summary>
        public void AddTag(string tag, string value)
        {
            int i = IndexOf(tag);
            if (i >= 0) Tags[i] = new KeyValuePair<string, string>(Tags[i].Key, value);
            else Tags.Add(new KeyValuePair<string, string>(tag, value));
        }

        public void RemoveTag(string tag)
        {
            int i = IndexOf(tag);
            if (i >= 0) Tags.RemoveAt(i);
        }

        /// <summary>The header's value, or "" when absent.</summary>
        public string GetTag(string tag)
        {
            int i = IndexOf(tag);
            return i >= 0 ? Tags[i].Value : "";
        }

        public bool HasTag(string tag)
        {
            return IndexOf(tag) >= 0;
        }

        public string ContentType
        {
            get { return GetTag("Content-Type"); }
            set { if (value == null) RemoveTag("Content-Type"); else AddTag("Content-Type", value); }
        }

        public string StringBuffer
        {
            get { return Encoding.UTF8.GetString(BodyBuffer); }
            set { BodyBuffer = Encoding.UTF8.GetBytes(value ?? ""); }
        }

        public bool StatusCodeIsOk()
        {
            return StatusCode >= 200 && StatusCode < 300;
        }

        /// <summary>The start line and headers, ending with the blank line.</summary>
        public string HeaderString
        {
            get
            {
                StringBuilder sb = new StringBuilder();
                if (Directive != "") sb.Append(Directive + " " + DirectiveObj + " HTTP/" + Version + "\r\n");
                else sb.Append("HTTP/" + Version + " " + StatusCode + " " + StatusData + "\r\n");
                foreach (var t in Tags)
                    if (OverrideContentLength || !string.Equals(t.Key, "Content-Length", StringComparison.OrdinalIgnoreCase))
                        sb.Append(t.Key + ": " + t.Value + "\r\n");
                if (!OverrideContentLength && (Directive == "" || BodyBuffer.Length > 0))
                    sb.Append("Content-Length: " + BodyBuffer.Length + "\r\n");
                sb.Append("\r\n");
                return sb.ToString();
            }
        }

        public byte[] RawPacket
        {
            get
            {
                byte[] head = Encoding.UTF8.GetBytes(HeaderString);
                byte[] packet = new byte[head.Length + BodyBuffer.Length];
                head.CopyTo(packet, 0);
                BodyBuffer.CopyTo(packet, head.Length);
                return packet;
            }
        }

        public string StringPacket
        {
            get { return HeaderString + StringBuffer; }
        }

        /// <summary>Reads the start line and headers of a packet (an SSDP datagram or a request head).</summary>
        public static HTTPMessage ParseHeader(string head)
        {
            HTTPMessage m = new HTTPMessage();
            string[] lines = head.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.None);
            string[] start = lines[0].Split(new char[] { ' ' }, 3);
            if (start.Length < 2) throw new FormatException("Bad HTTP start line: " + lines[0]);
            if (start[0].StartsWith("HTTP/", StringComparison.OrdinalIgnoreCase))
            {
                m.Version = start[0].Substring(5);
                m.StatusCode = int.Parse(start[1], CultureInfo.InvariantCulture);
                m.StatusData = start.Length > 2 ? start[2] : "";
            }
            else
            {
                m.Directive = start[0];
                m.DirectiveObj = start[1];
                m.Version = start.Length > 2 && start[2].StartsWith("HTTP/", StringComparison.OrdinalIgnoreCase) ? start[2].Substring(5) : "1.0";
            }
            for (int i = 1; i < lines.Length; ++i)
            {
                int colon = lines[i].IndexOf(':');
                if (colon > 0) m.AddTag(lines[i].Substring(0, colon).Trim(), lines[i].Substring(colon + 1).Trim());
            }
            return m;
        }

        public static string EscapeString(string s)
        {
            return Uri.EscapeDataString(s ?? "");
        }

        public static string UnEscapeString(string s)
        {
            return Uri.UnescapeDataString(s ?? "");
        }
    }

    /// <summary>One accepted connection of a MiniWebServer: reads requests, sends messages and streamed bodies.</summary>
    public partial class HTTPSession
    {
        public struct Range
        {
            public long Position;
            public long Length;
            public Range(long position, long length) { Position = position; Length = length; }
        }

        public struct TimeRange
        {
            public TimeSpan TimeStart;
            public TimeSpan TimeEnd;
            public TimeRange(TimeSpan start, TimeSpan end) { TimeStart = start; TimeEnd = end; }
        }

        public delegate void SessionHandler(HTTPSession sender);
        public delegate void StreamDoneHandler(HTTPSession sender, Stream stream);
        public delegate void ReceiveHandler(HTTPSession sender, HTTPMessage msg);
        public event SessionHandler OnClosed;
        public event StreamDoneHandler OnStreamDone;
        public event StreamDoneHandler OnStreamError;
        /// <summary>Raised for each request read from the connection.</summary>
        public event ReceiveHandler OnReceive;

        private readonly Socket Sock;
        private readonly NetworkStream Net;
        private volatile bool Reading = true;
        private int Closed;

        public IPEndPoint Remote { get; private set; }
        /// <summary>The User-Agent of the last request.</summary>
        public string RemoteUserAgent { get; private set; }

        internal HTTPSession(Socket socket)
        {
            Sock = socket;
            Net = new NetworkStream(socket, true);
            System.Net.IPEndPoint r = (System.Net.IPEndPoint)socket.RemoteEndPoint;
            Remote = new IPEndPoint(r.Address.ToString(), r.Port);
            RemoteUserAgent = "";
        }

        internal void StartReading()
        {
            new Thread(ReadLoop) { IsBackground = true }.Start();
        }

        private string ReadLine()
        {
            List<byte> line = new List<byte>();
            int b;
            while ((b = Net.ReadByte()) >= 0)
            {
                if (b == '\n') return Encoding.UTF8.GetString(line.ToArray()).TrimEnd('\r');
                line.Add((byte)b);
            }
            return line.Count > 0 ? Encoding.UTF8.GetString(line.ToArray()) : null;
        }

        private byte[] ReadExactly(long count)
        {
            byte[] buffer = new byte[count];
            int read = 0, n;
            while (read < count && (n = Net.Read(buffer, read, (int)(count - read))) > 0) read += n;
            if (read < count) throw new EndOfStreamException();
            return buffer;
        }

        /// <summary>Reads one request (head and body); null when the peer closed the connection.</summary>
        private HTTPMessage ReadMessage()
        {
            string line;
            do { line = ReadLine(); } while (line == "");
            if (line == null) return null;
            StringBuilder head = new StringBuilder(line);
            while (!string.IsNullOrEmpty(line = ReadLine())) head.Append("\r\n").Append(line);
            HTTPMessage m = HTTPMessage.ParseHeader(head.ToString());
            if (m.GetTag("Transfer-Encoding").Equals("chunked", StringComparison.OrdinalIgnoreCase))
            {
                MemoryStream body = new MemoryStream();
                long size;
                while ((size = long.Parse(ReadLine().Split(';')[0].Trim(), NumberStyles.HexNumber)) > 0)
                {
                    body.Write(ReadExactly(size), 0, (int)size);
                    ReadLine();
                }
                while (!string.IsNullOrEmpty(ReadLine())) { }
                m.BodyBuffer = body.ToArray();
            }
            else if (m.HasTag("Content-Length"))
            {
                m.BodyBuffer = ReadExactly(long.Parse(m.GetTag("Content-Length"), CultureInfo.InvariantCulture));
            }
            return m;
        }

        private void ReadLoop()
        {
            try
            {
                HTTPMessage m;
                while (Reading && (m = ReadMessage()) != null)
                {
                    if (m.HasTag("User-Agent")) RemoteUserAgent = m.GetTag("User-Agent");
                    ReceiveHandler h = OnReceive;
                    if (h != null) h(this, m);
                }
                if (Reading) Close();
            }
            catch (Exception)
            {
                if (Reading) Close();
            }
        }

        /// <summary>Reads no further requests from this connection (a response is being streamed).</summary>
        public void StopReading()
        {
            Reading = false;
        }

        /// <summary>Sends a message; a message with "Connection: close" closes the session after it.</summary>
        public void Send(HTTPMessage m)
        {
            try
            {
                byte[] packet = m.RawPacket;
                lock (Net) Net.Write(packet, 0, packet.Length);
                if (m.GetTag("Connection").Equals("close", StringComparison.OrdinalIgnoreCase)) Close();
            }
            catch (Exception e)
            {
                EventLogger.Log(e);
                Close();
            }
        }

        /// <summary>
        /// Sends header and then the stream's bytes on a thread of its own: the whole stream when ranges is null,
        /// one range as it is, several as multipart/byteranges. A "Transfer-Encoding: chunked" header sends chunks.
        /// OnStreamDone follows a complete body, OnStreamError a failure (and the session closes).
        /// </summary>
        public void SendStreamObject(Stream stream, Range[] ranges, HTTPMessage header)
        {
            new Thread(() => StreamBody(stream, ranges, header)) { IsBackground = true }.Start();
        }

        private void StreamBody(Stream stream, Range[] ranges, HTTPMessage header)
        {
            bool chunked = header.GetTag("Transfer-Encoding").Equals("chunked", StringComparison.OrdinalIgnoreCase);
            try
            {
                long total = stream.CanSeek ? stream.Length : -1;
                string boundary = "BOUNDARY" + DateTime.UtcNow.Ticks;
                string partType = header.ContentType;
                if (ranges != null && ranges.Length == 1)
                {
                    if (!header.HasTag("Content-Range")) header.AddTag("Content-Range", "bytes " + ranges[0].Position + "-" + (ranges[0].Position + ranges[0].Length - 1) + "/" + total);
                    if (!header.HasTag("Content-Length") && !chunked) header.AddTag("Content-Length", ranges[0].Length.ToString());
                }
                else if (ranges != null)
                {
                    header.ContentType = "multipart/byteranges; boundary=" + boundary;
                    header.RemoveTag("Content-Length");
                }
                header.OverrideContentLength = true;
                byte[] head = Encoding.UTF8.GetBytes(header.HeaderString);
                Net.Write(head, 0, head.Length);
                if (ranges == null)
                {
                    Copy(stream, -1, chunked);
                }
                else
                {
                    foreach (Range r in ranges)
                    {
                        if (ranges.Length > 1)
                            Write(Encoding.UTF8.GetBytes("\r\n--" + boundary + "\r\nContent-Type: " + partType + "\r\nContent-Range: bytes " + r.Position + "-" + (r.Position + r.Length - 1) + "/" + total + "\r\n\r\n"), chunked);
                        stream.Seek(r.Position, SeekOrigin.Begin);
                        Copy(stream, r.Length, chunked);
                    }
                    if (ranges.Length > 1) Write(Encoding.UTF8.GetBytes("\r\n--" + boundary + "--\r\n"), chunked);
                }
                if (chunked) Net.Write(Encoding.ASCII.GetBytes("0\r\n\r\n"), 0, 5);
                Net.Flush();
                if (ranges == null && !chunked && !header.HasTag("Content-Length")) Close();
            }
            catch (Exception e)
            {
                EventLogger.Log(e);
                StreamDoneHandler err = OnStreamError;
                if (err != null) err(this, stream);
                Close();
                return;
            }
            StreamDoneHandler done = OnStreamDone;
            if (done != null) done(this, stream);
        }

        private void Copy(Stream stream, long length, bool chunked)
        {
            byte[] buffer = new byte[64 * 1024];
            while (length != 0)
            {
                int n = stream.Read(buffer, 0, length < 0 ? buffer.Length : (int)Math.Min(buffer.Length, length));
                if (n <= 0)
                {
                    if (length > 0) throw new EndOfStreamException();
                    break;
                }
                byte[] part = new byte[n];
                Array.Copy(buffer, part, n);
                Write(part, chunked);
                if (length > 0) length -= n;
            }
        }

        private void Write(byte[] data, bool chunked)
        {
            if (chunked)
            {
                byte[] size = Encoding.ASCII.GetBytes(data.Length.ToString("X") + "\r\n");
                Net.Write(size, 0, size.Length);
            }
            Net.Write(data, 0, data.Length);
            if (chunked) Net.Write(new byte[] { 13, 10 }, 0, 2);
        }

        public void CloseStreamObject(Stream stream)
        {
            if (stream != null) stream.Dispose();
        }

        public void Close()
        {
            if (Interlocked.Exchange(ref Closed, 1) != 0) return;
            Reading = false;
            try { Sock.Shutdown(SocketShutdown.Both); } catch { }
            Net.Dispose();
            SessionHandler h = OnClosed;
            if (h != null) h(this);
        }
    }

    /// <summary>A small HTTP server: each request of each connection is handed to OnReceive with its session.</summary>
    public partial class MiniWebServer : IDisposable
    {
        public delegate void HTTPReceiveHandler(HTTPMessage msg, HTTPSession session);
        public event HTTPReceiveHandler OnReceive;

        private readonly TcpListener Listener;
        private readonly List<HTTPSession> Sessions = new List<HTTPSession>();

        /// <summary>Listens on the end point's address (every address when it is not an IP address); port 0 picks a free port.</summary>
        public MiniWebServer(IPEndPoint local)
        {
            IPAddress address;
            if (!IPAddress.TryParse(local.HostName, out address)) address = IPAddress.Any;
            Listener = new TcpListener(address, local.Port);
            Listener.Start();
            LocalIPEndPoint = new IPEndPoint(local.HostName, ((System.Net.IPEndPoint)Listener.LocalEndpoint).Port);
            new Thread(AcceptLoop) { IsBackground = true }.Start();
        }

        public IPEndPoint LocalIPEndPoint { get; private set; }

        private void AcceptLoop()
        {
            try
            {
                while (true)
                {
                    HTTPSession session = new HTTPSession(Listener.AcceptSocket());
                    lock (Sessions) Sessions.Add(session);
                    session.OnClosed += s => { lock (Sessions) Sessions.Remove(s); };
                    session.OnReceive += (s, m) =>
                    {
                        HTTPReceiveHandler h = OnReceive;
                        if (h != null) h(m, s);
                    };
                    session.StartReading();
                }
            }
            catch (Exception)
            {
                // The listener was stopped.
            }
        }

        public void Dispose()
        {
            Listener.Stop();
            HTTPSession[] open;
            lock (Sessions) open = Sessions.ToArray();
            foreach (HTTPSession s in open) s.Close();
        }
    }
}
