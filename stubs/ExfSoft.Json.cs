// Stand-in for ExfSoft.Json, which no package registry serves: its two calls are handed on to Newtonsoft.Json.
namespace ExfSoft.Json
{
    public static class JsonConvert
    {
        public static T ToObject<T>(string json)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);
        }

        public static string ToJson(object value)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(value);
        }
    }
}
