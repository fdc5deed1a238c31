/*
 * Makes Json.NET skip any member marked with IgnoreDataMemberAttribute, keeping the default
 * contract rules otherwise.
 */
namespace MelneRia.Dom {
    using System.Reflection;
    using Newtonsoft.Json;
    using Newtonsoft.Json.Serialization;
    using System.Runtime.Serialization;
    
    
    [System.Reflection.ObfuscationAttribute(Exclude=true, Feature="renaming")]
    internal class IgnoreDataMemberContractResolver : DefaultContractResolver {
        protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization) {
            JsonProperty jsonProperty = base.CreateProperty(member, memberSerialization);
            // Ignored is OR-ed, so a property the base rules already ignore stays ignored;
            // inherited attributes count too.
            jsonProperty.Ignored |= member.GetCustomAttributes(typeof(IgnoreDataMemberAttribute), true).Length > 0;
            return jsonProperty;
        }
    }
}
