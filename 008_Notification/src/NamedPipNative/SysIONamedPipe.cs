/*
 * Provides a local, message-mode named pipe that carries one request and one reply per connection,
 * with a server loop on one side and a single-call client on the other. Both sides encode text as
 * UTF-16 (Encoding.Unicode) and read in BUFFER_SIZE chunks until IsMessageComplete, trimming
 * trailing NUL characters from each chunk. The server hands each request string to the caller's
 * callback and writes back whatever it returns. StartNamedPipService never returns, so it needs
 * its own thread. Exceptions are swallowed on both sides: the server just builds a new instance,
 * and the client returns whatever it had read, "" if nothing.
 */
using System;
using System.IO;
using System.Text;
using System.IO.Pipes;
using System.Security.AccessControl;
using System.Security.Principal;

namespace NamedPipNative
{
    public class SysIONamedPipe
    {
        /// <summary>
        /// "." targets the local machine when the client connects.
        /// </summary>
        internal const string SERVER_NAME = ".";
        internal const string PIPE_NAME = "ZenraVex_Notification";
        internal const string FULL_PIPE_NAME = @"\\.\pipe\" + PIPE_NAME;
        /// <summary>
        /// Serves as the server's in and out buffer sizes and as the chunk size of every read on
        /// both sides; 1024 bytes hold 512 UTF-16 code units.
        /// </summary>
        internal const int BUFFER_SIZE = 1024;

        /// <summary>
        /// Grants the current user read/write plus the right to create further instances of the
        /// pipe, and gives full control to the group looked up by the name "Administrators".
        /// </summary>
        internal static PipeSecurity CreateSystemIOPipeSecurity()
        {
            var securityDescriptor = new PipeSecurity();

            using (var currentIdentity = WindowsIdentity.GetCurrent())
            {
                securityDescriptor.SetAccessRule(new PipeAccessRule(currentIdentity.User, PipeAccessRights.ReadWrite | PipeAccessRights.CreateNewInstance, AccessControlType.Allow));
            }
            securityDescriptor.SetAccessRule(new PipeAccessRule("Administrators", PipeAccessRights.FullControl, AccessControlType.Allow));
            return securityDescriptor;
        }

        public static void StartNamedPipService(NamedPipCallback callback)
        {
            // Each pass serves exactly one client, then tears the instance down and builds a new
            // one, whether the pass succeeded or threw.
            while (true)
            {
                NamedPipeServerStream pipeServer = null;
                try
                {
                    PipeSecurity security = CreateSystemIOPipeSecurity();
                    // Message mode is what gives IsMessageComplete its meaning in the read loop;
                    // MaxAllowedServerInstances lets this instance coexist with others of the same
                    // name.
                    pipeServer = new NamedPipeServerStream(PIPE_NAME, PipeDirection.InOut, NamedPipeServerStream.MaxAllowedServerInstances, PipeTransmissionMode.Message, PipeOptions.None, BUFFER_SIZE, BUFFER_SIZE, security, HandleInheritability.None);
                    pipeServer.WaitForConnection();

                    string msg = "";
                    do
                    {
                        // A fresh zeroed buffer is decoded whole on each pass, so its unused tail
                        // becomes NUL characters that TrimEnd strips: a 10-character request (20
                        // bytes) leaves 1004 zero bytes, which decode to 502 NULs and are removed.
                        byte[] buffer = new byte[BUFFER_SIZE];
                        int bufferLength = buffer.Length;
                        pipeServer.Read(buffer, 0, bufferLength);
                        msg += Encoding.Unicode.GetString(buffer).TrimEnd('\0');
                    } while (!pipeServer.IsMessageComplete);

                    // The callback runs on this server thread, and its return value is sent back
                    // to the client as the reply.
                    var rtnMsg = callback(msg);

                    var buffer2 = Encoding.Unicode.GetBytes(rtnMsg);
                    var bufferLength2 = buffer2.Length;
                    pipeServer.Write(buffer2, 0, bufferLength2);
                    // Waits until the client has read the reply, because disconnecting first would
                    // discard unread data.
                    pipeServer.WaitForPipeDrain();
                    pipeServer.Disconnect();
                }
                catch (Exception)
                {
                }
                finally
                {
                    if (pipeServer != null)
                    {
                        pipeServer.Close();
                        pipeServer.Dispose();
                        pipeServer = null;
                    }
                }
            }
        }

        public static string SendMessageToPipService(string message)
        {
            var rtnMsg = "";
            NamedPipeClientStream pipeClient = null;
            try
            {
                pipeClient = new NamedPipeClientStream(SERVER_NAME, PIPE_NAME, PipeDirection.InOut, PipeOptions.None);
                // Waits up to 5000 ms for a free server instance; on timeout the exception is
                // caught and the method returns "".
                pipeClient.Connect(5000);
                // Set after Connect so reads run in message mode and IsMessageComplete marks the
                // end of the server's reply.
                pipeClient.ReadMode = PipeTransmissionMode.Message;

                var buffer = Encoding.Unicode.GetBytes(message);
                var bufferLength = buffer.Length;
                pipeClient.Write(buffer, 0, bufferLength);

                do
                {
                    byte[] buffer2 = new byte[BUFFER_SIZE];
                    int bufferLength2 = buffer2.Length;
                    pipeClient.Read(buffer2, 0, bufferLength2);
                    rtnMsg += Encoding.Unicode.GetString(buffer2).TrimEnd('\0');
                } while (!pipeClient.IsMessageComplete);
            }
            catch (Exception)
            {
            }
            finally
            {
                if (pipeClient != null)
                {
                    pipeClient.Close();
                    pipeClient.Dispose();
                    pipeClient = null;
                }
            }

            return rtnMsg;
        }
    }
}
