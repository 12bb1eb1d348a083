using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace MelreDor
{
    public class UnderscoreLowerCasePropertyNameContractResolver : DefaultContractResolver
    {
        /// <summary>
        /// Passing true shares the contract cache between resolver instances.
        /// </summary>
        public UnderscoreLowerCasePropertyNameContractResolver() : base(true) {}

        /// <summary>
        /// Serialized property names are converted from Pascal case by ServiceUtils.
        /// </summary>
        protected internal override string ResolvePropertyName(string propertyName)
        {
            return ServiceUtils.PascalToUnderscoreCase(propertyName);
        }
    }
}
