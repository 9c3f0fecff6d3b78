// Stand-in for LitJson's JsonMapper and JsonIgnore, mapping through Newtonsoft.Json (outside library, stubs/LitJson).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace LitJson
{
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
    public class JsonIgnoreAttribute : Attribute
    {
    }

    public static class JsonMapper
    {
        internal static readonly JsonSerializerSettings Settings = new JsonSerializerSettings
        {
            ContractResolver = new LitContractResolver(),
            ObjectCreationHandling = ObjectCreationHandling.Replace,
            Culture = CultureInfo.InvariantCulture,
            DateParseHandling = DateParseHandling.None,
        };

        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj, Settings);

        public static string ToJson(object obj, bool prettyPrint) =>
            JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, Settings);

        public static T ToObject<T>(string json) => JsonConvert.DeserializeObject<T>(json, Settings);

        public static T ToObject<T>(string json, bool unused) => ToObject<T>(json);

        public static JsonData ToObject(string json) => JsonData.Parse(json);
    }

    internal class LitContractResolver : DefaultContractResolver
    {
        private static bool IsUnityObject(Type t)
        {
            for (; t != null; t = t.BaseType)
                if (t.FullName == "UnityEngine.Object") return true;
            return false;
        }

        protected override List<MemberInfo> GetSerializableMembers(Type objectType)
        {
            if (objectType.IsValueType && objectType.Namespace == "UnityEngine")
                return objectType.GetFields(BindingFlags.Instance | BindingFlags.Public).Cast<MemberInfo>().ToList();
            return base.GetSerializableMembers(objectType);
        }

        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
        {
            var p = base.CreateProperty(member, memberSerialization);
            if (Attribute.IsDefined(member, typeof(JsonIgnoreAttribute), true) || IsUnityObject(p.PropertyType))
                p.Ignored = true;
            else if (member is PropertyInfo pi && pi.SetMethod != null && pi.GetIndexParameters().Length == 0)
                p.Writable = true;
            return p;
        }
    }
}
