using System.Web.Script.Serialization;

namespace Common
{
    /// <summary>
    /// JSON through JavaScriptSerializer: a JSON object read as object gives a
    /// Dictionary&lt;string, object&gt; holding bools, numbers, strings and ArrayLists.
    /// </summary>
    public static class JsonToDictionary
    {
        public static T JSONToObject<T>(string json)
        {
            return new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.Deserialize<T>(json);
        }

        public static string ObjectToJSON(object obj)
        {
            return new JavaScriptSerializer { MaxJsonLength = int.MaxValue }.Serialize(obj);
        }
    }
}
