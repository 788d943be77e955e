// Stand-in for LitJson: JsonMapper.ToObject, handed on to Newtonsoft.Json (public fields and properties by name).
using Newtonsoft.Json;

namespace LitJson
{
    public static class JsonMapper
    {
        public static T ToObject<T>(string json) { return JsonConvert.DeserializeObject<T>(json); }
    }
}
