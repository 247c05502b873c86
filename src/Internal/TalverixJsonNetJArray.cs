/*
 * Adapts a Json.NET JArray to TalverixJArray. Reads wrap each stored token in a new
 * TalverixJsonNetJNode, and writes unwrap a node back to its _jToken. Because a new wrapper is
 * made on every read, two reads of the same index give different node objects. Count, IsReadOnly,
 * Clear and RemoveAt pass straight through to the JArray.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Talverix.Core.Internal
{
    /// <summary>
    /// Json.NET-backed array. Every node passed in must be a TalverixJsonNetJNode, because each
    /// member casts it to reach the token and throws InvalidCastException otherwise.
    /// </summary>
    internal class TalverixJsonNetJArray :
        TalverixJArray
    {
        private readonly JArray _jArray;

        /// <summary>
        /// JArray.Parse throws a JsonReaderException when the text is not a JSON array.
        /// </summary>
        internal TalverixJsonNetJArray(string jsonString) : this(JArray.Parse(jsonString))
        {
        }

        internal TalverixJsonNetJArray() : this(new JArray())
        {
        }

        /// <summary>
        /// The given JArray is kept, not copied, so changes made through this wrapper are visible
        /// to the caller's JArray and the other way round.
        /// </summary>
        internal TalverixJsonNetJArray(JArray jArray) : base()
        {
            _jArray = jArray;
        }

        public override TalverixJNode this[int index]
        {
            get { return new TalverixJsonNetJNode(_jArray[index]); }
            set { _jArray[index] = ((TalverixJsonNetJNode)value)._jToken; }
        }

        public override int Count
        {
            get { return _jArray.Count; }
        }

        public override bool IsReadOnly
        {
            get { return _jArray.IsReadOnly; }
        }

        public override void Add(TalverixJNode item)
        {
            _jArray.Add(((TalverixJsonNetJNode)item)._jToken);
        }

        public override void Clear()
        {
            _jArray.Clear();
        }

        public override bool Contains(TalverixJNode item)
        {
            return _jArray.Contains(((TalverixJsonNetJNode)item)._jToken);
        }

        public override void CopyTo(TalverixJNode[] array, int arrayIndex)
        {
            // The tokens are first copied to a temporary array and then wrapped. For 3 items and
            // an arrayIndex of 2, the target gets entries 2 to 4.
            var jTokens = new JToken[Count];
            _jArray.CopyTo(jTokens, 0);
            var nodes = jTokens.Select(item => new TalverixJsonNetJNode(item)).ToArray();
            // A null target array is ignored rather than throwing. Bounds on a non-null target are
            // checked by Array.CopyTo.
            if (array != null)
                nodes.CopyTo(array, arrayIndex);
        }

        public override IEnumerator<TalverixJNode> GetEnumerator()
        {
            // The Select is lazy, so each item is wrapped only when the enumerator reaches it.
            return
                _jArray.Select(
                    item => new TalverixJsonNetJNode(item))
                    .Cast<TalverixJNode>()
                    .GetEnumerator();
        }

        public override int IndexOf(TalverixJNode item)
        {
            return _jArray.IndexOf(((TalverixJsonNetJNode)item)._jToken);
        }

        public override void Insert(int index, TalverixJNode item)
        {
            _jArray.Insert(index, ((TalverixJsonNetJNode)item)._jToken);
        }

        public override bool Remove(TalverixJNode item)
        {
            return _jArray.Remove(((TalverixJsonNetJNode)item)._jToken);
        }

        public override void RemoveAt(int index)
        {
            _jArray.RemoveAt(index);
        }
    }
}
