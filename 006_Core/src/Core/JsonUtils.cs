/*
 * Wraps Json.NET serializers that are shared by the whole process for reading and writing JSON and
 * Smile. JsonUtils holds one serializer that omits nulls and another that also writes type names
 * for objects. The string, stream, file and byte overloads all funnel into these, and the
 * extension methods at the end do the string conversion the other members reuse.
 * EphemermalJsonUtils builds a third serializer that records type names everywhere and writes
 * enums as names, and it runs through the same extension methods.
 */
using System;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Bson;
using Newtonsoft.Json.Converters;

namespace Core
{
    public static class JsonUtils
    {
        static Newtonsoft.Json.JsonSerializer _JsonSerializer;
        static Newtonsoft.Json.JsonSerializer _JsonSerializerWithClassNames;

        static JsonUtils()
        {
            _JsonSerializer = new Newtonsoft.Json.JsonSerializer();
            _JsonSerializer.NullValueHandling = NullValueHandling.Ignore;
            // TypeNameHandling.Objects adds a $type entry to each object; SerializeObject uses
            // this serializer when omitClassNames is false.
            _JsonSerializerWithClassNames = JsonSerializer.Create(new JsonSerializerSettings { NullValueHandling = NullValueHandling.Ignore, TypeNameHandling = TypeNameHandling.Objects });
        }

        /// <summary>
        /// Takes ownership of reader: it is disposed after reading, even when deserialization
        /// throws.
        /// </summary>
        public static object DeserializeObject(TextReader reader, Type t)
        {
            try
            {
                using (reader)
                using (var jreader = new JsonTextReader(reader))
                    return _JsonSerializer.Deserialize(jreader, t);
            }
            finally
            {
            }
        }

        public static object DeserializeObject(string s, Type t)
        {
            try
            {
                using (var sr = new StringReader(s))

                using (var jreader = new JsonTextReader(sr))
                    return _JsonSerializer.Deserialize(jreader, t);
            }
            finally
            {

            }
        }

        /// <summary>
        /// The stream's JSON read into T (DeserializeObject), called on the stream.
        /// </summary>
        public static T Deserialize<T>(this Stream s)
        {
            return DeserializeObject<T>(s);
        }

        /// <summary>
        /// The StreamReader is disposed, which also closes s.
        /// </summary>
        public static T DeserializeObject<T>(Stream s)
        {
            try
            {
                using (var osr = new StreamReader(s))

                using (var jreader = new JsonTextReader(osr))
                    return _JsonSerializer.Deserialize<T>(jreader);
            }
            finally
            {
            }
        }

        public static T DeserializeObject<T>(TextReader reader)
        {
            try
            {
                using (reader)
                    using (var jreader = new JsonTextReader(reader))
                        return _JsonSerializer.Deserialize<T>(jreader);
            }
            finally
            {
            }
        }

        public static T DeserializeObjectFromFile<T>(string filePath)
        {
            try
            {
                using (var reader = new StreamReader(filePath))
                    using (var jreader = new JsonTextReader(reader))
                        return _JsonSerializer.Deserialize<T>(jreader);
            }
            finally
            {
            }
        }

        /// <summary>
        /// The bytes are decoded as UTF-8 before parsing.
        /// </summary>
        public static T DeserializeObject<T>(byte[] bytes)
        {
            return DeserializeObject<T>(Encoding.UTF8.GetString(bytes));
        }

        public static T DeserializeObject<T>(string jsonString)
        {
            try
            {
                return DeserializeObject<T>(_JsonSerializer, jsonString);
            }
            finally
            {
            }
        }

        


        public static object DeserializeSmile(byte[] data, Type type)
        {
            try
            {
                // Smile is a binary JSON encoding. The same null-ignoring serializer drives it, so
                // types map the same way as in text JSON.
                using (var reader = new Newtonsoft.Json.Smile.SmileReader(new MemoryStream(data)))
                    return _JsonSerializer.Deserialize(reader, type);
            }
            finally
            {
            }
        }

        public static byte[] SerializeSmile(object obj)
        {
            try
            {
                using (var ms = new MemoryStream(256))
                {
                    using (var writer = new Newtonsoft.Json.Smile.SmileWriter(ms))
                    {
                        _JsonSerializer.Serialize(writer, obj);
                    }
                    // Read after the writer is disposed so that everything it buffered has reached
                    // ms; ToArray still works on a closed MemoryStream.
                    return ms.ToArray();
                }
            }
            finally
            {
            }
        }



        public static string SerializeObject(object obj, bool omitClassNames = true, bool indented = false)
        {
            try
            {
                var json = (omitClassNames ? _JsonSerializer : _JsonSerializerWithClassNames).SerializeObject(obj);
                // Indented output comes from reparsing the compact JSON into a JToken, so the text
                // is built twice.
                return indented ? Newtonsoft.Json.Linq.JToken.Parse(json).ToString(Formatting.Indented) : json;
            }
            finally
            {
            }
        }

       

        /// <summary>
        /// Writes with the invariant culture and the serializer's own Formatting. A null type means
        /// the runtime type of value is used.
        /// </summary>
        public static string SerializeObject(this Newtonsoft.Json.JsonSerializer serializer, object value, Type type = null)
        {

            {
                var builder = new StringBuilder(256);

                var sw = new StringWriter(builder, CultureInfo.InvariantCulture);

                using (var jsonWriter = new JsonTextWriter(sw))
                {
                    jsonWriter.Formatting = serializer.Formatting;

                    serializer.Serialize(jsonWriter, value, type);
                }

                return sw.ToString();
            }
        }

        public static object DeserializeObject(this Newtonsoft.Json.JsonSerializer serializer, string value, Type type = null)
        {
            {
                // Null input throws ArgumentNullException rather than returning null.
                if (value == null)
                {
                    throw new ArgumentNullException("value");
                }

                using (var reader2 = new JsonTextReader(new StringReader(value)))
                    return serializer.Deserialize(reader2, type);
            }
        }

        public static T DeserializeObject<T>(this Newtonsoft.Json.JsonSerializer serializer, string value)
        {

            // Passes typeof(T) so that Json.NET builds T directly and the cast only confirms or
            // unboxes it.
            return (T)DeserializeObject(serializer, value, typeof(T));
        }
    }

   



    public static class EphemermalJsonUtils
    {
        static Newtonsoft.Json.JsonSerializer _JsonSerializerWithTypeInfo;

        static EphemermalJsonUtils()
        {
            var settings = new JsonSerializerSettings();
            settings.NullValueHandling = NullValueHandling.Ignore;
            // TypeNameHandling.All records $type on objects and collections alike, which lets
            // DeserializeObject rebuild the concrete types without being given a target type.
            settings.TypeNameHandling = TypeNameHandling.All;
            _JsonSerializerWithTypeInfo = JsonSerializer.Create(settings);

            // NOTE: This is REQUIRED because a deformed type name is patched in to the json, and
            // we make sure the same type is deserialized as was serialized.  In order to maintain compat
            // , we need the check additional content on.
            _JsonSerializerWithTypeInfo.CheckAdditionalContent = true;
    
            // Enums are written and read as their names.
            _JsonSerializerWithTypeInfo.Converters.Add(new StringEnumConverter());
        }

        public static object DeserializeObject(string jsonString)
        {
            try
            {
                return JsonUtils.DeserializeObject(_JsonSerializerWithTypeInfo, jsonString);
            }
            finally
            {
            }
        }

        
        public static string SerializeObject(object obj)
        {
            try
            {
                return JsonUtils.SerializeObject(_JsonSerializerWithTypeInfo, obj);
            }
            finally
            {
            }
        }
     

       
    }
}
