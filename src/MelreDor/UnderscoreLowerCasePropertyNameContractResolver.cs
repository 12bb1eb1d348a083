/*
 * Json.NET contract resolver that maps every property name through
 * ServiceUtils.PascalToUnderscoreCase for serialized JSON.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace MelreDor
{
    public class UnderscoreLowerCasePropertyNameContractResolver : DefaultContractResolver
    {
        public UnderscoreLowerCasePropertyNameContractResolver() : base() {}

        protected override string ResolvePropertyName(string propertyName)
        {
            return ServiceUtils.PascalToUnderscoreCase(propertyName);
        }
    }
}
