/*
 * Defines an abstract JSON node with typed read accessors, string-keyed child access,
 * deserialization into a given type and in-place merging. Implicit conversions turn bool, int,
 * long and string values into nodes through JsonUtil.JNodeFromObject.
 */
using System;
using System.Collections.Generic;

namespace Talverix.Core.Internal {
  /* This wraps the internal Json library used. Currently, it's Json.NET.
   */
  abstract class TalverixJNode {
    internal abstract bool AsBool { get; }
    internal abstract int AsInt { get; }
    internal abstract int? AsNullableInt { get; }
    internal abstract double AsDouble { get; }
    internal abstract string AsString { get; }
    internal abstract long AsLong { get; }
    internal abstract IList<T> AsList<T>();
    internal abstract IDictionary<TKey, TValue> AsDictionary<TKey, TValue>();
    internal abstract TalverixJArray AsJsonArray { get; }

    /// <summary>
    /// The getter gives a node for the value under the key. The setter stores the given node there.
    /// </summary>
    internal abstract TalverixJNode this[string key] { get; set; }

    internal abstract object Deserilize(Type t);
    internal abstract void Merge(TalverixJNode jNode);

    /// <summary>
    /// These conversions let plain values be assigned straight to the indexer, as in node["k"] = 5.
    /// </summary>
    public static implicit operator TalverixJNode(bool value) {
      return JsonUtil.JNodeFromObject(value);
    }
    public static implicit operator TalverixJNode(int value) {
      return JsonUtil.JNodeFromObject(value);
    }
    public static implicit operator TalverixJNode(long value) {
      return JsonUtil.JNodeFromObject(value);
    }
    public static implicit operator TalverixJNode(string value) {
      return JsonUtil.JNodeFromObject(value);
    }
  }
}
