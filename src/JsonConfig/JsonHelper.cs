using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace SYDATO.Import.Common
{
    /// <summary>
    /// Reads and writes the JSON settings and results.
    /// </summary>
    public static class JsonHelper
    {
        /// <summary>
        /// Walks the keys into the file's JSON and converts what it finds to T; a missing file or
        /// key gives null.
        /// </summary>
        public static T ReadFromFile<T>(string file, params string[] keys)
        {
            if (!File.Exists(file))
            {
                return default(T);
            }
            return ReadFromJsonByJObject<T>(File.ReadAllText(file), keys);
        }

        /// <summary>
        /// Like ReadFromFile, on JSON text. For T object (or dynamic) the JToken itself is given.
        /// Date text stays text, so every value comes back as it was written.
        /// </summary>
        public static T ReadFromJsonByJObject<T>(string json, params string[] keys)
        {
            JToken token = JsonConvert.DeserializeObject<JToken>(json, new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
            foreach (string key in keys)
            {
                token = token is JObject ? token[key] : null;
                if (token == null)
                {
                    return default(T);
                }
            }
            if (typeof(T) == typeof(object))
            {
                return (T)(object)token;
            }
            return token.ToObject<T>();
        }

        public static SynthesizeItem ReadSynthesizerItem(string file, string key)
        {
            return ReadFromFile<SynthesizeItem>(file, key);
        }

        public static string WriteObject<T>(T obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        /// <summary>
        /// Writes the text to path, making its folder.
        /// </summary>
        public static void WriteJsonSrt(string text, string path)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, text);
        }

        /// <summary>
        /// Sets key to value at the top of the JSON object and gives the JSON back.
        /// </summary>
        public static string SetValue(string json, string key, string value)
        {
            JObject jo = JObject.Parse(json);
            jo[key] = value;
            return jo.ToString(Formatting.None);
        }

        /// <summary>
        /// The object's properties as name to text; an array is joined with ','.
        /// </summary>
        public static Dictionary<string, string> GetproList(Type type, object jsonObject)
        {
            Dictionary<string, string> result = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
            foreach (JProperty property in ((JObject)jsonObject).Properties())
            {
                JArray array = property.Value as JArray;
                result[property.Name] = array != null ? string.Join(",", array.Select(t => t.ToString())) : property.Value.ToString();
            }
            return result;
        }
    }
}
