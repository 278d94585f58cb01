/*
 * Thin wrappers over Newtonsoft.Json's default settings that turn objects into JSON text and back.
 * The file helpers read or overwrite the whole file in one call.
 */
using System.IO;
using Newtonsoft.Json;

namespace QualaRa.Common.Json
{
    public static class JsonExtensions
    {
        public static T JsonFromFile<T>(string path)
        {
            return File.ReadAllText(path).JsonFromString<T>();
        }

        public static void JsonToFile(this object obj, string path)
        {
            File.WriteAllText(path, obj.JsonToString());
        }

        public static T JsonFromString<T>(this string json)
        {
            return JsonConvert.DeserializeObject<T>(json);
        }

        public static string JsonToString(this object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }
    }
}
