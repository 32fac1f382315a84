// Stand-in for Spine's ExposedList (the Spine runtime is not on this machine): a list whose backing array (Items) is readable.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Spine
{
    public class ExposedList<T> : IEnumerable<T>
    {
        public T[] Items = new T[0];
        public int Count;

        public ExposedList() { }
        public ExposedList(int capacity) { Items = new T[capacity]; }

        public void Add(T item)
        {
            if (Count == Items.Length) Array.Resize(ref Items, Count + 1);
            Items[Count++] = item;
        }

        public void Clear(bool clearArray = true)
        {
            if (clearArray) Array.Clear(Items, 0, Items.Length);
            Count = 0;
        }

        public int IndexOf(T item) => Array.IndexOf(Items, item, 0, Count);

        // Grows the list to `size` entries, the new ones default (Spine's tracks list keeps empty slots as null).
        internal void EnsureSize(int size)
        {
            if (Items.Length < size) Array.Resize(ref Items, size);
            if (Count < size) Count = size;
        }

        public IEnumerator<T> GetEnumerator()
        {
            for (int i = 0; i < Count; i++) yield return Items[i];
        }
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
