/*
 * An abstract JSON array of TalverixJNode items that exposes the full IList contract. Every member
 * except the non-generic enumerator is abstract, so each JSON backend supplies the storage and
 * element conversion.
 */
using System.Collections;
using System.Collections.Generic;

namespace Talverix.Core.Internal
{
    internal abstract class TalverixJArray :
        IList<TalverixJNode>
    {
        public abstract IEnumerator<TalverixJNode> GetEnumerator();

        /// <summary>
        /// The non-generic enumerator forwards to the typed one, so subclasses implement
        /// enumeration only once.
        /// </summary>
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public abstract void Add(TalverixJNode item);

        public abstract void Clear();

        public abstract bool Contains(TalverixJNode item);

        public abstract void CopyTo(TalverixJNode[] array, int arrayIndex);

        public abstract bool Remove(TalverixJNode item);

        public abstract int Count { get; }

        public abstract bool IsReadOnly { get; }

        public abstract int IndexOf(TalverixJNode item);

        public abstract void Insert(int index, TalverixJNode item);

        public abstract void RemoveAt(int index);

        public abstract TalverixJNode this[int index] { get; set; }
    }
}
