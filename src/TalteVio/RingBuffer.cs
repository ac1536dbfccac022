using System;

namespace RingBuffers
{
    /// <summary>
    /// A fixed-size circular buffer that supports both writing to the end of the buffer and removing from the front.
    /// </summary>
    /// <typeparam name="T">The type of the items to place in the buffer.</typeparam>
    internal class RingBuffer<T> where T : struct
    {
        /// <summary>
        /// Spin lock: 0 is free, 1 is held. Release throws InvalidOperationException if the flag
        /// was not held.
        /// </summary>
        private int lockFlag = 0;
        private readonly uint capacity;
        private volatile uint readIndex = 0u;
        /// <summary>
        /// writeIndex marks the last written item, not the next free slot, so equal indexes mean
        /// one item or none; isEmpty tells them apart.
        /// </summary>
        private volatile uint writeIndex = 0u;
        private readonly T[] storage;
        private bool isEmpty = true;

        /// <summary>
        /// Initializes a new instance of the <see cref="RingBuffer{T}"/> class.
        /// </summary>
        /// <param name="capacity">The maximum number of entries allowed in the buffer.</param>
        public RingBuffer(uint capacity)
        {
            this.capacity = capacity;
            // Convert.ToInt32 throws OverflowException for a capacity above int.MaxValue.
            this.storage = new T[Convert.ToInt32(this.capacity)];
            readIndex = 0u;
            writeIndex = 0u;
        }


        /// <summary>
        /// Gets the number of items in the buffer.
        /// </summary>
        public uint GetCount()
        {
            // Both ends count. Example: capacity 8, readIndex 6, writeIndex 1 gives 8 - 6 + 1 + 1
            // = 4 (slots 6, 7, 0, 1).
            if (isEmpty) return 0u;
            // There is no item in the circular buffer
            if (writeIndex >= readIndex) return writeIndex - readIndex + 1u;
            // The items are contained between the start and the end pointers.
            return capacity - readIndex + writeIndex + 1u; // The items are contained between the start of the buffer and the end pointer.
        }


        /// <summary>
        /// Gets the current index of the head of the buffer.
        /// </summary>
        public uint GetReadIndex()
        {
            return readIndex;
        }


        /// <summary>
        /// Gets the index of the end of the buffer.
        /// </summary>
        public uint GetWriteIndex()
        {
            return writeIndex;
        }


        /// <summary>
        /// Gets the number of slots available in the buffer.
        /// </summary>
        public uint GetCapacity()
        {
            return capacity;
        }


        /// <summary>
        /// Adds an item to the end of the buffer.
        /// </summary>
        /// <param name="item">The item added to the queue.</param>
        public void Write(T item)
        {
            // The lock is not reentrant, so no method holding it may call another locking method;
            // GetCount does not lock.
            while (System.Threading.Interlocked.CompareExchange(ref lockFlag, 1, 0) != 0) { }

            // Update the start index if the buffer is full.
            if (GetCount() == capacity)
            {
                // When full, the new item lands on the oldest slot, so readIndex moves past it
                // first.
                readIndex += 1u;
                if (readIndex == capacity) readIndex = 0u; // The buffer has overflowed - the oldest item is dropped.
            }

            // Update the end index.
            if (!isEmpty) writeIndex += 1u;
            if (writeIndex == capacity) writeIndex = 0u; // The end of the buffer has been exceeded, there is storage space available at the start of the buffer.

            // When the buffer was empty the item goes at writeIndex unchanged, which Clear, Skip
            // and Read leave at 0.
            storage[Convert.ToInt32(writeIndex)] = item;
            isEmpty = false;
            if (System.Threading.Interlocked.CompareExchange(ref lockFlag, 0, 1) != 1) { throw new System.InvalidOperationException(); }
        }


        /// <summary>
        /// Clear this buffer, setting the read pointer to the same position as the write.
        /// </summary>
        public void Clear()
        {
            while (System.Threading.Interlocked.CompareExchange(ref lockFlag, 1, 0) != 0) { }
            writeIndex = 0u;
            readIndex = 0u;
            isEmpty = true;
            if (System.Threading.Interlocked.CompareExchange(ref lockFlag, 0, 1) != 1) { throw new System.InvalidOperationException(); }
        }


        /// <summary>
        /// Adds a collection of entries to the circular buffer
        /// </summary>
        /// <param name="values">The items to be added to the buffer</param>
        public void WriteRange(T[] values)
        {
            if (values.Length > capacity) throw new InvalidOperationException(Localization.ResourceStrings.DecryptResourceString(38)); // This array is larger than the available space in the buffer
            // An empty array returns before locking and changes nothing.
            if (values.Length == 0) return;
            while (System.Threading.Interlocked.CompareExchange(ref lockFlag, 1, 0) != 0) { }

            int count = values.Length;
            uint free = capacity - GetCount(); // The number of spaces available between the start and the end of the buffer

            // Example: capacity 8 holding 7 items (free 1) and 3 new items moves readIndex on by
            // 2, dropping the two oldest.
            if (count - (long)free > 0) // The items won't all fit, the oldest items are overwritten.
            {
                readIndex += (uint)(count - (long)free);
                readIndex %= capacity; // Wrap around, keeping the read pointer within the buffer.
            }

            // Move past the last written item unless the buffer is empty.
            if (!isEmpty) writeIndex += 1u;
            isEmpty = false;
            if (writeIndex >= capacity) writeIndex = 0u;

            // Copy what will fit before we wrap around to the start of the buffer.
            int firstPart = (capacity - writeIndex < count) ? (int)(capacity - writeIndex) : count;
            Array.Copy(values, 0L, storage, writeIndex, firstPart);
            // writeIndex lands on the last copied item. Example: capacity 8, start slot 6, 4
            // items: slots 6 and 7 first, writeIndex 7, wrap to 0, then slots 0 and 1, ending at
            // 1.
            writeIndex += (uint)(firstPart - 1);
            if (writeIndex > capacity) throw new ArithmeticException(Localization.ResourceStrings.DecryptResourceString(196));
            // Only when items remain does writeIndex step to the next free slot, wrapped to 0
            // below.
            if (firstPart < count) writeIndex += 1u;
            if (writeIndex == capacity) writeIndex = 0u;

            // Copy the wrapped items to the start of the buffer.
            if (firstPart < count)
            {
                Array.Copy(values, firstPart, storage, writeIndex, count - firstPart);
                writeIndex += (uint)(count - firstPart - 1);
            }

            if (System.Threading.Interlocked.CompareExchange(ref lockFlag, 0, 1) != 1) { throw new System.InvalidOperationException(); }
        }


        /// <summary>
        /// Copies the whole storage of the buffer together with its read and write indexes.
        /// </summary>
        /// <param name="destination">An array at least as large as the buffer's capacity.</param>
        /// <param name="start">The read index at the time of the copy, 0 if the array is too small.</param>
        /// <param name="end">The write index at the time of the copy, 0 if the array is too small.</param>
        public void GetSnapshot(Array destination, out uint start, out uint end)
        {
            // A short destination gets nothing copied. All slots are copied, including ones
            // outside readIndex..writeIndex; an empty buffer and one item in slot 0 both report 0
            // and 0.
            if (destination.Length < capacity) { start = 0u; end = 0u; return; }
            while (System.Threading.Interlocked.CompareExchange(ref lockFlag, 1, 0) != 0) { }
            Array.Copy(storage, destination, Convert.ToInt32(capacity));
            start = readIndex;
            end = writeIndex;
            if (System.Threading.Interlocked.CompareExchange(ref lockFlag, 0, 1) != 1) { throw new System.InvalidOperationException(); }
        }


        /// <summary>
        /// Decreases the size of the queue
        /// </summary>
        /// <param name="count">How much to decrease the size by</param>
        /// <returns>The number of entries removed from the buffer, 0 if none</returns>
        public uint Skip(int count)
        {
            if (isEmpty) return 0u; // The buffer is empty, so nothing to reduce
            while (System.Threading.Interlocked.CompareExchange(ref lockFlag, 1, 0) != 0) { }
            // The buffer doesn't contain enough items to decrease the counter by the specified amount.
            // In this case just assume that it's reduced to empty.
            uint removed;
            uint available = GetCount();
            // Asking for at least the stored count empties the buffer.
            if (count < available) { removed = (uint)count; } else { removed = available; isEmpty = true; }
            // Update the counters and return the amount removed
            if (writeIndex < readIndex)
            {
                // Wrapped items are removed from readIndex to the end of storage first, then from
                // slot 0.
                uint tail = capacity - readIndex;
                if (tail > removed) { tail = removed; }
                readIndex += tail;
                if (readIndex > capacity) { throw new ArithmeticException(Localization.ResourceStrings.DecryptResourceString(196)); }
                if (readIndex == capacity) readIndex = 0u; // Wrap around at the end of the buffer.
                if (removed > tail) { readIndex += removed - tail; }
            }
            else
            {
                if (writeIndex - readIndex + 1u < removed) { throw new ArithmeticException(Localization.ResourceStrings.DecryptResourceString(196)); }
                readIndex += removed;
            }
            // Resetting to 0 matches Write, which stores into writeIndex without advancing when
            // empty.
            if (isEmpty) { writeIndex = 0u; readIndex = 0u; }
            if (System.Threading.Interlocked.CompareExchange(ref lockFlag, 0, 1) != 1) { throw new System.InvalidOperationException(); }
            return removed;
        }


        /// <summary>
        /// Read up to count items from the buffer, and move the buffer pointer along.
        /// </summary>
        /// <param name="destination">An array to place the items when they're read from the buffer.</param>
        /// <returns>The number of items actually read from the buffer</returns>
        public uint Read(Array destination)
        {
            if (isEmpty) return 0u;
            do { } while (System.Threading.Interlocked.CompareExchange(ref lockFlag, 1, 0) != 0);
            uint available = GetCount();
            uint toRead;
            // A destination at least as long as the count takes everything and empties the buffer;
            // a shorter one takes only its length.
            if (destination.Length >= available) { toRead = available; isEmpty = true; }
            else toRead = (uint)destination.Length;

            if (writeIndex >= readIndex)
            {
                // The items are all grouped together in one part of the buffer.
                if (writeIndex - readIndex + 1u < toRead) { throw new ArithmeticException(Localization.ResourceStrings.DecryptResourceString(196)); }
                Array.Copy(storage, readIndex, destination, 0L, toRead);
                readIndex += toRead;
            }
            else
            {
                // The items wrap around the buffer, they have to be copied in two parts.
                uint firstPart = (capacity - readIndex > toRead) ? toRead : capacity - readIndex;
                // Example: capacity 8, readIndex 6, writeIndex 1, reading 4: slots 6 and 7 go
                // first, then readIndex wraps and slots 0 and 1 land at destination index 2.
                Array.Copy(storage, readIndex, destination, 0L, firstPart);
                readIndex += firstPart;
                if (readIndex > capacity) throw new ArithmeticException(Localization.ResourceStrings.DecryptResourceString(196));
                if (readIndex == capacity) readIndex = 0u; // Wrap around at the end of the buffer.
                if (toRead > firstPart)
                {
                    Array.Copy(storage, readIndex, destination, firstPart, toRead - firstPart);
                    readIndex += toRead - firstPart;
                }
            }
            // Emptied buffers restart at slot 0 so the next Write needs no advance.
            if (isEmpty) { writeIndex = 0u; readIndex = 0u; }

            if (System.Threading.Interlocked.CompareExchange(ref lockFlag, 0, 1) != 1) { throw new System.InvalidOperationException(); }
            return toRead;
        }
    }
}
