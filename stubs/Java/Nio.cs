// Stand-in for Mono.Android: Java.Nio (Buffer, ByteBuffer: allocate, position, rewind, bulk get).
using System;

namespace Java.Nio
{
    public abstract class Buffer : Java.Lang.Object
    {
        internal int position;
        internal int limit;

        public Buffer Rewind()
        {
            position = 0;
            return this;
        }
    }

    public class ByteBuffer : Buffer
    {
        private readonly byte[] data;

        private ByteBuffer(int capacity)
        {
            data = new byte[capacity];
            limit = capacity;
        }

        public static ByteBuffer Allocate(int capacity)
        {
            return new ByteBuffer(capacity);
        }

        // Reads dst.Length bytes at the position; Java throws BufferUnderflowException when fewer remain.
        public ByteBuffer Get(byte[] dst)
        {
            if (limit - position < dst.Length)
            {
                throw new Java.Lang.RuntimeException("java.nio.BufferUnderflowException");
            }
            Array.Copy(data, position, dst, 0, dst.Length);
            position += dst.Length;
            return this;
        }

        internal void Put(byte[] src, int offset, int count)
        {
            if (limit - position < count)
            {
                throw new Java.Lang.RuntimeException("java.nio.BufferOverflowException");
            }
            Array.Copy(src, offset, data, position, count);
            position += count;
        }
    }
}
