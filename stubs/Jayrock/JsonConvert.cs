// Stand-in for the Jayrock.Json library, which no package registry serves: the members that the
// services call, handing the work on to Newtonsoft.Json.
namespace Jayrock.Json.Conversion
{
    public static class JsonConvert
    {
        public static string ExportToString(object value)
        {
            return Newtonsoft.Json.JsonConvert.SerializeObject(value);
        }

        public static T Import<T>(string text)
        {
            return Newtonsoft.Json.JsonConvert.DeserializeObject<T>(text);
        }
    }
}
