/*
 * Wraps Newtonsoft.Json with one shared settings object that omits null-valued members and writes
 * compact output, used by Serialize and both deserialize methods. Deserialize turns empty input
 * and any failure into default(T), while the Base64 variant decodes UTF-8 bytes first and lets
 * errors propagate. The rooted ToXml overload checks ValidateJsonArray first so a top-level array
 * can be wrapped in an object.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Text;
using System.Xml;

namespace IXVEVO.Common.Utilities
{
    public static class Json
    {
        #region Serialization / Deserialization

        private static JsonSerializerSettings _jsonSerializationSettings;
        /// <summary>
        /// Built on first read and reused by every later call.
        /// </summary>
        private static JsonSerializerSettings Settings => _jsonSerializationSettings ?? (_jsonSerializationSettings = new JsonSerializerSettings()
        {
            NullValueHandling = NullValueHandling.Ignore,
            Formatting = Newtonsoft.Json.Formatting.None
        });

        public static string Serialize<T>(T value)
        {
            return JsonConvert.SerializeObject(value, Settings);
        }

        public static T Deserialize<T>(string value)
        {
            try
            {
                if (string.IsNullOrEmpty(value))
                    return default(T);

                return JsonConvert.DeserializeObject<T>(value, Settings);
            }
            catch
            {
                // Malformed JSON or a type mismatch yields default(T) instead of an exception.
                return default(T);
            }
        }

        public static T DeserializeFromBase64String<T>(string value)
        {
            // Invalid Base64 throws here, and unlike Deserialize nothing is caught.
            var bytes = Convert.FromBase64String(value);
            var jsonString = Encoding.UTF8.GetString(bytes);

            return JsonConvert.DeserializeObject<T>(jsonString, Settings);
        }
        #endregion

        #region JSON/XML conversions
        public static string ToXml<T>(string jSon)
        {
            return Json.ToXml(jSon, typeof(T).Name);
        }

        public static string ToXml(string jSon)
        {
            if (string.IsNullOrEmpty(jSon))
            {
                return jSon;
            }

            XmlDocument doc = JsonConvert.DeserializeXmlNode(jSon);
            return doc.OuterXml;
        }
        public static string ToXml(string jSon, string root)
        {
            if (string.IsNullOrEmpty(jSon))
            {
                return jSon;
            }

            if (ValidateJsonArray(jSon))
            {
                // JsonConvert cannot convert arrays. Needs a root node in order to serialize it as xml.
                jSon = "{\"element\":" + jSon + "}";
            }

            // With root "Order", input [1,2] becomes {"element":[1,2]} and gives an Order root
            // holding two element children; true marks them as arrays.
            XmlDocument doc = JsonConvert.DeserializeXmlNode(jSon, root, true);
            return doc.OuterXml;
        }

        public static bool ValidateJsonArray(string json)
        {
            try
            {
                // A null string throws inside the try and returns false, and leading whitespace
                // also returns false.
                if (!json.StartsWith("["))
                    return false;
                else
                {
                    JArray.Parse(json);
                    return true;
                }
            }
            catch
            {
                return false;
            }
        }
        #endregion
    }
}
