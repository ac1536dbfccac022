// Stand-in for CocosSharp 1.6: CCRawList<T>, an array-backed list whose struct enumerator walks by index
// (no version check, so the list may change during a foreach).
using System;
using System.Collections;
using System.Collections.Generic;

namespace CocosSharp
{
    public class CCRawList<T> : IList<T>
    {
        T[] elements;
        int count;

        public CCRawList(bool useArrayPool = false)
            : this(4, useArrayPool)
        {
        }

        public CCRawList(int initialCapacity, bool useArrayPool = false)
        {
            elements = new T[Math.Max(initialCapacity, 1)];
        }

        public CCRawList(IList<T> elements, bool useArrayPool = false)
            : this(elements.Count, useArrayPool)
        {
            foreach (T item in elements)
            {
                Add(item);
            }
        }

        // The backing array; it may be longer than Count.
        public T[] Elements
        {
            get { return elements; }
        }

        public int Count
        {
            get { return count; }
        }

        public T this[int index]
        {
            get
            {
                if ((uint)index >= (uint)count)
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                return elements[index];
            }
            set
            {
                if ((uint)index >= (uint)count)
                {
                    throw new ArgumentOutOfRangeException("index");
                }
                elements[index] = value;
            }
        }

        bool ICollection<T>.IsReadOnly
        {
            get { return false; }
        }

        void Grow(int needed)
        {
            if (needed > elements.Length)
            {
                Array.Resize(ref elements, Math.Max(needed, elements.Length * 2));
            }
        }

        public void Add(T item)
        {
            Grow(count + 1);
            elements[count++] = item;
        }

        public void AddRange(CCRawList<T> items)
        {
            Grow(count + items.count);
            Array.Copy(items.elements, 0, elements, count, items.count);
            count += items.count;
        }

        public void Insert(int index, T item)
        {
            if ((uint)index > (uint)count)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            Grow(count + 1);
            Array.Copy(elements, index, elements, index + 1, count - index);
            elements[index] = item;
            count++;
        }

        public int IndexOf(T item)
        {
            return Array.IndexOf(elements, item, 0, count);
        }

        public bool Contains(T item)
        {
            return IndexOf(item) >= 0;
        }

        public bool Remove(T item)
        {
            int index = IndexOf(item);
            if (index < 0)
            {
                return false;
            }
            RemoveAt(index);
            return true;
        }

        public void RemoveAt(int index)
        {
            if ((uint)index >= (uint)count)
            {
                throw new ArgumentOutOfRangeException("index");
            }
            count--;
            Array.Copy(elements, index + 1, elements, index, count - index);
            elements[count] = default(T);
        }

        // Removes without keeping the order: the last element takes the removed one's place.
        public bool FastRemove(T item)
        {
            int index = IndexOf(item);
            if (index < 0)
            {
                return false;
            }
            count--;
            elements[index] = elements[count];
            elements[count] = default(T);
            return true;
        }

        public void Reverse()
        {
            Array.Reverse(elements, 0, count);
        }

        public void Clear()
        {
            Array.Clear(elements, 0, count);
            count = 0;
        }

        public void CopyTo(T[] array, int arrayIndex)
        {
            Array.Copy(elements, 0, array, arrayIndex, count);
        }

        internal void Sort(Comparison<T> comparison)
        {
            Array.Sort(elements, 0, count, Comparer<T>.Create(comparison));
        }

        public Enumerator GetEnumerator()
        {
            return new Enumerator(this);
        }

        IEnumerator<T> IEnumerable<T>.GetEnumerator()
        {
            return GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public struct Enumerator : IEnumerator<T>
        {
            readonly CCRawList<T> list;
            int index;

            internal Enumerator(CCRawList<T> list)
            {
                this.list = list;
                index = -1;
            }

            public T Current
            {
                get { return list.elements[index]; }
            }

            object IEnumerator.Current
            {
                get { return Current; }
            }

            public bool MoveNext()
            {
                return ++index < list.count;
            }

            public void Reset()
            {
                index = -1;
            }

            public void Dispose()
            {
            }
        }
    }
}
