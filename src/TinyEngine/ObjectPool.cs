/*
 * Reuses objects by moving them between an available list and an in-use list. Pop takes the first
 * available object and calls its ResetForReuse, or builds a new one through CreateInstance when
 * none is free, then records it as in use. ReleaseObject and ReleaseAll move objects back. Count
 * and the indexer see only in-use objects.
 */
using System;
using System.Collections.Generic;

namespace TinyEngine
{
    public class ObjectPool<T>
        where T : class, IPoolable, new()
    {
        private readonly List<T> availableList = new List<T>();
        private readonly List<T> inUseList = new List<T>();

        protected virtual T CreateInstance()
        {
            return new T();
        }

        public void Clear()
        {
            availableList.Clear();
            inUseList.Clear();
        }

        public int Count
        {
            get
            {
                return inUseList.Count;
            }
        }

        public T this[int index]
        {
            get
            {
                return inUseList[index];
            }
        }

        public T Pop()
        {
            var retVal = default(T);
            if (availableList.Count > 0)
            {
                retVal = availableList[0];
                availableList.RemoveAt(0);
                retVal.ResetForReuse();
            }

            if (retVal == null)
            {
                retVal = CreateInstance();
            }

            inUseList.Add(retVal);

            return retVal;
        }

        public void ReleaseAll()
        {
            availableList.AddRange(inUseList);
            inUseList.Clear();
        }

        /// <summary>
        /// Returns false for null or for an object not currently in use from this pool, leaving
        /// both lists unchanged; the search is a linear IndexOf over the in-use list.
        /// </summary>
        public bool ReleaseObject(T item)
        {
            if (item == null)
            {
                return false;
            }

            int index = inUseList.IndexOf(item);

            if (index >= 0)
            {
                inUseList.RemoveAt(index);
                availableList.Add(item);
            }

            return index >= 0;
        }
    }

    internal sealed class ParticlePool : ObjectPool<Particle>
    {
        internal ParticlePool()
            : base()
        {
        }
    }
}
