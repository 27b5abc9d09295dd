// Replacement of part of System.Runtime.WindowsRuntime (no registry serves it): Windows Runtime buffers over managed
// arrays, and reading the bytes of any buffer through its IBufferByteAccess interface, as the real bridge does.
using System.IO;
using Windows.Storage.Streams;

namespace System.Runtime.InteropServices.WindowsRuntime
{
    /// <summary>
    /// Unlike the real WindowsRuntimeBuffer, which pins its array only once Buffer is first called,
    /// this stub pins it in the constructor and keeps it pinned until the finalizer runs.
    /// </summary>
    [ComImport]
    [Guid("905a0fef-bc53-11df-8c49-001e4fc686da")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    internal interface IBufferByteAccess
    {
        IntPtr Buffer();
    }

    public sealed class WindowsRuntimeBuffer : IBuffer, IBufferByteAccess
    {
        private readonly byte[] data;
        private readonly int offset;
        private readonly int capacity;
        private GCHandle pin;
        private uint length;

        private WindowsRuntimeBuffer(byte[] data, int offset, int length, int capacity)
        {
            this.data = data;
            this.offset = offset;
            this.length = (uint)length;
            this.capacity = capacity;
            pin = GCHandle.Alloc(data, GCHandleType.Pinned);
        }

        ~WindowsRuntimeBuffer()
        {
            if (pin.IsAllocated)
            {
                pin.Free();
            }
        }

        public static IBuffer Create(int capacity)
        {
            return new WindowsRuntimeBuffer(new byte[capacity], 0, 0, capacity);
        }

        public static IBuffer Create(byte[] data, int offset, int length, int capacity)
        {
            var copy = new byte[capacity];
            Array.Copy(data, offset, copy, 0, length);
            return new WindowsRuntimeBuffer(copy, 0, length, capacity);
        }

        // A buffer over the array itself, as AsBuffer shares it.
        internal static IBuffer Over(byte[] data, int offset, int length)
        {
            return new WindowsRuntimeBuffer(data, offset, length, length);
        }

        public uint Capacity
        {
            get { return (uint)capacity; }
        }

        public uint Length
        {
            get { return length; }
            set
            {
                if (value > capacity) throw new ArgumentOutOfRangeException(nameof(value));
                length = value;
            }
        }

        IntPtr IBufferByteAccess.Buffer()
        {
            return pin.AddrOfPinnedObject() + offset;
        }
    }

    public static class WindowsRuntimeBufferExtensions
    {
        public static IBuffer AsBuffer(this byte[] source)
        {
            return WindowsRuntimeBuffer.Over(source, 0, source.Length);
        }

        public static void CopyTo(this IBuffer source, uint sourceIndex, byte[] destination, int destinationIndex, int count)
        {
            if (sourceIndex + (uint)count > source.Length) throw new ArgumentException("The buffer holds fewer bytes than asked for.");
            Marshal.Copy(((IBufferByteAccess)source).Buffer() + (int)sourceIndex, destination, destinationIndex, count);
        }

        public static byte[] ToArray(this IBuffer source)
        {
            var bytes = new byte[source.Length];
            source.CopyTo(0, bytes, 0, bytes.Length);
            return bytes;
        }

        public static Stream AsStream(this IBuffer source)
        {
            // The real AsStream gives a stream over the buffer's own memory. This stub copies the
            // bytes up to Length, so writes to the stream never reach the buffer.
            return new MemoryStream(source.ToArray());
        }
    }
}
