/*
 * Reuses objects through a stack. Get pops the most recently put item or builds a new one, and Put
 * keeps an item only while fewer than capacity items are stored, otherwise dropping it.
 */
using System.Collections.Generic;

namespace Misc.Core.Util
{
    /// <summary>
    /// Keeps up to capacity released objects for reuse.
    /// </summary>
    public class ObjectPool<T> where T : new()
    {
        private readonly Stack<T> _pool = new Stack<T>();
        private readonly int _capacity;

        public ObjectPool(int capacity)
        {
            _capacity = capacity;
        }

        public T Get()
        {
            return _pool.Count > 0 ? _pool.Pop() : new T();
        }

        public void Put(T item)
        {
            if (_pool.Count < _capacity)
                _pool.Push(item);
        }
    }
}
