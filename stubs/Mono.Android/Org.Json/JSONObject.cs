// Stand-in for Org.Json.JSONObject and JSONArray (Android's org.json), over System.Text.Json's
// mutable nodes.
using System;
using System.Text.Json;
using System.Text.Json.Nodes;
using Android.Runtime;

namespace Org.Json
{
    public class JSONException : Java.Lang.Exception
    {
        public JSONException(string message) : base(message) { }
    }

    public class JSONObject : Java.Lang.Object
    {
        readonly JsonObject _Node;

        public JSONObject() { _Node = new JsonObject(); }

        public JSONObject(string json)
        {
            try
            {
                _Node = JsonNode.Parse(json ?? "") as JsonObject;
            }
            catch (JsonException e)
            {
                throw new JSONException(e.Message);
            }
            if (_Node == null)
                throw new JSONException("Value is not a JSONObject: " + json);
        }

        /// <summary>
        /// Starts with an empty object and takes nothing from the Java reference.
        /// </summary>
        protected JSONObject(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { _Node = new JsonObject(); }

        public JSONObject Put(string name, string value) { _Node[name] = value; return this; }
        public JSONObject Put(string name, bool value) { _Node[name] = value; return this; }
        public JSONObject Put(string name, int value) { _Node[name] = value; return this; }
        public JSONObject Put(string name, long value) { _Node[name] = value; return this; }
        public JSONObject Put(string name, double value) { _Node[name] = value; return this; }

        public bool Has(string name) => _Node.ContainsKey(name);

        public int Length() => _Node.Count;

        public string OptString(string name) => _Node[name]?.ToString() ?? "";

        public override string ToString() => _Node.ToJsonString();

        // A copy of a map: nested maps become objects, strings and numbers stay values, any other
        // value (a parsed JSON token) is taken from its JSON text.
        public JSONObject(System.Collections.IDictionary copyFrom)
        {
            _Node = new JsonObject();
            foreach (System.Collections.DictionaryEntry e in copyFrom)
                _Node[e.Key.ToString()] = e.Value == null ? null
                    : e.Value is System.Collections.IDictionary d ? new JSONObject(d)._Node
                    : e.Value is IConvertible ? JsonSerializer.SerializeToNode(e.Value)
                    : JsonNode.Parse(e.Value.ToString());
        }
    }

    public class JSONArray : Java.Lang.Object
    {
        readonly JsonArray _Node;

        public JSONArray() { _Node = new JsonArray(); }

        public JSONArray(string json)
        {
            try
            {
                _Node = JsonNode.Parse(json ?? "") as JsonArray;
            }
            catch (JsonException e)
            {
                throw new JSONException(e.Message);
            }
            if (_Node == null)
                throw new JSONException("Value is not a JSONArray: " + json);
        }

        public int Length() => _Node.Count;

        public string GetString(int index)
        {
            if (index < 0 || index >= _Node.Count || _Node[index] == null)
                throw new JSONException("JSONArray[" + index + "] not found.");
            var n = _Node[index];
            return n is JsonValue v && v.TryGetValue<string>(out var s) ? s : n.ToJsonString();
        }

        public override string ToString() => _Node.ToJsonString();
    }
}
