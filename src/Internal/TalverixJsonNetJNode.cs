/*
 * Implements the JSON node over a Json.NET JToken, which is either parsed from a string, a new
 * empty JObject, or an existing token. A single static serializer is shared by FromObject and
 * Deserilize. It uses camelCase property names, skips null values and ignores missing members. The
 * typed accessors rely on JToken's explicit casts. The indexer setter and Merge both expect the
 * other node to be a TalverixJsonNetJNode too.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json.Serialization;

using System;
using System.Collections.Generic;

namespace Talverix.Core.Internal {
  /* Json.NET JToken wrapper classes.  This is to prevent unnecessary type converson (T -> JsonData -> JToken) during
   * serialization
   */
  class TalverixJsonNetJNode : TalverixJNode {
    /// <summary>
    /// The indexer getter wraps the child token itself rather than a copy, so changes through the
    /// child node also show up in this node's tree.
    /// </summary>
    internal JToken _jToken;

    internal TalverixJsonNetJNode(string jsonString) : this(JToken.Parse(jsonString)) {
    }
    internal TalverixJsonNetJNode() : this(new JObject()) {
    }

    static private JsonSerializer jsonNetSerializer;
    /// <summary>
    /// The static constructor runs once, before the type is first used, so every instance and
    /// FromObject share the same configured serializer.
    /// </summary>
    static TalverixJsonNetJNode () {
      JsonSerializerSettings settings = new JsonSerializerSettings() {
          MissingMemberHandling = MissingMemberHandling.Ignore,
          NullValueHandling = NullValueHandling.Ignore,
          DefaultValueHandling = DefaultValueHandling.Include,
          ContractResolver = new CamelCasePropertyNamesContractResolver()
      };

      jsonNetSerializer = JsonSerializer.Create(settings);
    }

    internal TalverixJsonNetJNode(JToken jToken) {
      _jToken = jToken;
    }

    internal override object Deserilize(Type t) {
        return _jToken.ToObject(t, jsonNetSerializer);
    }

    internal override TalverixJNode this[string key] {
      get {
        var jToken = _jToken[key];
        // A missing key gives null instead of a wrapper around nothing.
        if (jToken == null) {
          return null;
        }
        return new TalverixJsonNetJNode(jToken);
      }
      set {
        // The value must be a TalverixJsonNetJNode; any other TalverixJNode subclass fails the
        // cast.
        _jToken[key] = ((TalverixJsonNetJNode)value)._jToken;
      }
    }

    /// <summary>
    /// For example, FromObject(null) gives a node holding a JSON null value, so {"content": null}
    /// keeps its field.
    /// </summary>
    static public TalverixJNode FromObject(object value) {
      return new TalverixJsonNetJNode(value != null ?
          JToken.FromObject(value, jsonNetSerializer) :
          // For Jsons like {"content": null}, Json.NET will automatically drop the "content" field.  This
          // special case is to keep the field there.
          new JValue(value));
    }

    /// <summary>
    /// Each cast throws if the token cannot convert to the target type. AsNullableInt gives null
    /// for a JSON null.
    /// </summary>
    internal override bool AsBool {
      get { return (bool)_jToken; }
    }
    internal override double AsDouble {
      get { return (double)_jToken; }
    }
    internal override int AsInt {
      get { return (int)_jToken; }
    }
    internal override int? AsNullableInt {
      get { return (int?)_jToken; }
    }
    internal override string AsString {
      get { return (string)_jToken; }
    }
    internal override long AsLong {
      get { return (long)_jToken; }
    }
    /// <summary>
    /// A token that is not a JArray is passed on as null.
    /// </summary>
    internal override TalverixJArray AsJsonArray {
      get { return new TalverixJsonNetJArray(_jToken as JArray); }
    }

    /// <summary>
    /// These use Json.NET's default serializer, not the camelCase one configured above.
    /// </summary>
    internal override IList<T> AsList<T>() {
      return _jToken.ToObject<List<T>>();
    }
    internal override IDictionary<TKey, TValue> AsDictionary<TKey, TValue>() {
      return _jToken.ToObject<Dictionary<TKey, TValue>>();
    }

    public override string ToString() {
      return _jToken.ToString();
    }

    /// <summary>
    /// The other node's contents are merged into this node's own container in place, and the other
    /// node is left unchanged.
    /// </summary>
    internal override void Merge(TalverixJNode jNode) {
      JToken jToken2 = ((TalverixJsonNetJNode)jNode)._jToken;
      if (!(_jToken is JContainer) || !(jToken2 is JContainer)) {
        throw new InvalidOperationException("cannot merge a non-container JToken");
      }
      (_jToken as JContainer).Merge(jToken2 as JContainer);
    }
  }
}
