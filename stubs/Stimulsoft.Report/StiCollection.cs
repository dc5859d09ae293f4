// Stand-in for the reporting engine's collections (databases, data sources, columns, relations,
// styles): an ordered list with the members this project's callers use.
using System.Collections;
using System.Collections.Generic;

namespace Stimulsoft.Report
{
    public class StiCollection<T> : IEnumerable<T>
    {
        private readonly List<T> _items = new List<T>();

        public int Count => _items.Count;

        public T this[int index] => _items[index];

        public void Add(T item)
        {
            _items.Add(item);
        }

        /// <summary>
        /// Returns nothing, so the method can be handed on as an Action, e.g. to List.ForEach.
        /// </summary>
        public void Remove(T item)
        {
            _items.Remove(item);
        }

        public void RemoveAt(int index)
        {
            _items.RemoveAt(index);
        }

        internal bool Contains(T item) => _items.Contains(item);

        internal void Clear() => _items.Clear();

        internal int FindIndex(System.Predicate<T> match) => _items.FindIndex(match);

        internal void RemoveAll(System.Predicate<T> match) => _items.RemoveAll(match);

        public IEnumerator<T> GetEnumerator() => _items.GetEnumerator();

        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
    }
}
