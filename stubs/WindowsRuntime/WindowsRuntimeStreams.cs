// Replacement of part of System.Runtime.WindowsRuntime (no registry serves it): .NET streams over Windows Runtime
// streams and storage files (AsStreamForRead, OpenStreamForReadAsync, OpenStreamForWriteAsync).
using System.Runtime.InteropServices.WindowsRuntime;
using System.Threading.Tasks;
using Windows.Storage;
using Windows.Storage.Streams;

namespace System.IO
{
    public static class WindowsRuntimeStreamExtensions
    {
        /// <summary>
        /// The real AsStreamForRead wraps the stream in a buffered adapter and reuses one adapter
        /// per Windows Runtime stream. This stub makes a new unbuffered wrapper on every call.
        /// </summary>
        public static Stream AsStreamForRead(this IInputStream windowsRuntimeStream)
        {
            return new WindowsRuntimeStream(windowsRuntimeStream);
        }
    }

    public static class WindowsRuntimeStorageExtensions
    {
        public static async Task<Stream> OpenStreamForReadAsync(this IStorageFile windowsRuntimeFile)
        {
            return new WindowsRuntimeStream(await windowsRuntimeFile.OpenAsync(FileAccessMode.Read));
        }

        public static async Task<Stream> OpenStreamForWriteAsync(this IStorageFile windowsRuntimeFile)
        {
            return new WindowsRuntimeStream(await windowsRuntimeFile.OpenAsync(FileAccessMode.ReadWrite));
        }
    }

    internal sealed class WindowsRuntimeStream : Stream
    {
        private readonly IInputStream input;
        private readonly IOutputStream output;
        private readonly IRandomAccessStream random;

        public WindowsRuntimeStream(IInputStream input)
        {
            this.input = input;
            random = input as IRandomAccessStream;
            output = random;
        }

        public override bool CanRead => input != null && (random == null || random.CanRead);
        public override bool CanSeek => random != null;
        public override bool CanWrite => random != null && random.CanWrite;

        public override long Length => random != null ? (long)random.Size : throw new NotSupportedException();

        public override long Position
        {
            get { return random != null ? (long)random.Position : throw new NotSupportedException(); }
            set { Seek(value, SeekOrigin.Begin); }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (count == 0) return 0;
            IBuffer result = input.ReadAsync(WindowsRuntimeBuffer.Create(count), (uint)count, InputStreamOptions.Partial).AsTask().GetAwaiter().GetResult();
            result.CopyTo(0, buffer, offset, (int)result.Length);
            return (int)result.Length;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (!CanWrite) throw new NotSupportedException();
            output.WriteAsync(WindowsRuntimeBuffer.Create(buffer, offset, count, count)).AsTask().GetAwaiter().GetResult();
        }

        public override void Flush()
        {
            if (CanWrite) output.FlushAsync().AsTask().GetAwaiter().GetResult();
        }

        public override long Seek(long offset, SeekOrigin origin)
        {
            if (random == null) throw new NotSupportedException();
            long target = origin == SeekOrigin.Begin ? offset : origin == SeekOrigin.Current ? Position + offset : Length + offset;
            random.Seek((ulong)target);
            return target;
        }

        public override void SetLength(long value)
        {
            if (!CanWrite) throw new NotSupportedException();
            random.Size = (ulong)value;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                (input as IDisposable)?.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
