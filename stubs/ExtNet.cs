// Stand-in for Ext.NET's JSON helper: hands on to Newtonsoft.Json.
using System;
using Newtonsoft.Json;

namespace Ext.Net
{
    public static class JSON
    {
        public static string Serialize(object obj)
        {
            return JsonConvert.SerializeObject(obj);
        }

        public static object Deserialize(string value, Type type)
        {
            return JsonConvert.DeserializeObject(value, type);
        }
    }
}
