using System;
using System.Collections.Generic;
using UnityEngine;

namespace BeachChaos.Core.Pooling
{
    /// <summary>
    /// Reuses components made by a factory. Free items wait inactive under the parent; an item the
    /// pool did not hand out, or already took back, is ignored on release.
    /// </summary>
    public class SimplePool<T> where T : Component
    {
        private readonly Func<T> _factory;
        private readonly Transform _parent;
        private readonly Stack<T> _free = new Stack<T>();
        private readonly HashSet<T> _active = new HashSet<T>();

        public SimplePool(Func<T> factory, Transform parent, int initialCapacity)
        {
            _factory = factory;
            _parent = parent;

            for (int i = 0; i < initialCapacity; i++)
            {
                _free.Push(Create());
            }
        }

        public T Get()
        {
            T item = null;
            // Items destroyed with their scene are skipped.
            while (item == null && _free.Count > 0)
            {
                item = _free.Pop();
            }

            if (item == null)
                item = Create();

            _active.Add(item);
            item.gameObject.SetActive(true);
            (item as IPoolable)?.OnSpawn();
            return item;
        }

        public void Release(T item)
        {
            if (item == null || !_active.Remove(item))
                return;

            (item as IPoolable)?.OnDespawn();
            item.gameObject.SetActive(false);
            _free.Push(item);
        }

        public void ReleaseAll()
        {
            foreach (var item in new List<T>(_active))
            {
                Release(item);
            }
        }

        private T Create()
        {
            var item = _factory();
            item.transform.SetParent(_parent, false);
            item.gameObject.SetActive(false);
            return item;
        }
    }
}
