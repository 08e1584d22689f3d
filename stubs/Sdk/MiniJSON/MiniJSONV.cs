// Stands in for the MiniJSONV copy of MiniJSON: the same JSON reading and printing as Facebook.MiniJSON.Json.
namespace MiniJSONV
{
    public static class Json
    {
        public static object Deserialize(string json)
        {
            return Facebook.MiniJSON.Json.Deserialize(json);
        }

        public static string Serialize(object obj)
        {
            return Facebook.MiniJSON.Json.Serialize(obj);
        }
    }
}
