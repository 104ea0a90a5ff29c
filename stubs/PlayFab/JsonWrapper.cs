// Stands in for PlayFab's JSON wrapper (PlayFab.Json): hands on to Newtonsoft.Json; a strategy is the serializer settings to use.
using Newtonsoft.Json;

namespace PlayFab.Json
{
    public static class JsonWrapper
    {
        public static string SerializeObject(object obj, object jsonSerializerStrategy)
        {
            return JsonConvert.SerializeObject(obj, jsonSerializerStrategy as JsonSerializerSettings);
        }

        public static T DeserializeObject<T>(string json, object jsonSerializerStrategy)
        {
            return JsonConvert.DeserializeObject<T>(json, jsonSerializerStrategy as JsonSerializerSettings);
        }
    }
}
