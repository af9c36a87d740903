using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace JsonParsing {    /// <summary>
    /// Builds a JSON document from values given by path ("/a/b[1]/c": member c of the second item
    /// of array b under a). h chooses whether values are raw JSON text (else they are strings),
    /// O whether the output is indented; q starts over.
    /// </summary>
    internal sealed class bk {
        private JObject root = new JObject();
        private bool rawValues, indent;

        public void q() {
            root = new JObject();
        }

        public void h(bool raw) {
            rawValues = raw;
        }

        public void O(bool indented) {
            indent = indented;
        }

        public void g(string path, string value) {
            // The value is built once, before the walk; raw text that is not valid JSON makes
            // JToken.Parse throw.
            JToken valueToken = value == null ? JValue.CreateNull() : rawValues ? JToken.Parse(value) : new JValue(value);
            JContainer node = root;
            string[] segments = path.Split(new[] { '/' }, System.StringSplitOptions.RemoveEmptyEntries);
            for (int s = 0; s < segments.Length; s++) {
                string segment = segments[s];
                int bracket = segment.IndexOf('[');
                string name = bracket < 0 ? segment : segment.Substring(0, bracket);
                bool last = s == segments.Length - 1;
                var obj = (JObject)node;
                if (bracket < 0) {
                    if (last)
                        obj[name] = valueToken;
                    else {
                        // A member that is not an object is replaced by an empty object before the
                        // walk goes down into it.
                        if (!(obj[name] is JObject))
                            obj[name] = new JObject();
                        node = (JObject)obj[name];
                    }
                    continue;
                }
                // "b[2]" gives index 2, the third item of array b.
                int index = int.Parse(segment.Substring(bracket + 1, segment.Length - bracket - 2));
                // A member that is not an array is replaced by an empty array, and its old value
                // is lost.
                if (!(obj[name] is JArray))
                    obj[name] = new JArray();
                var array = (JArray)obj[name];
                while (array.Count <= index)
                    array.Add(last ? (JToken)JValue.CreateNull() : new JObject());
                if (last)
                    array[index] = valueToken;
                else
                    node = (JObject)array[index];
            }
        }

        public override string ToString() {
            return root.ToString(indent ? Formatting.Indented : Formatting.None);
        }
    }}
