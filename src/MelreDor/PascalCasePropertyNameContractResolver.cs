/*
 * A Json.NET contract resolver that names every serialized property by passing its C# member name
 * through ServiceUtils.UnderscoreWordsToPascalCase.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace MelreDor {
    public class PascalCasePropertyNameContractResolver : DefaultContractResolver {
        /// <summary>
        /// Names are mapped through ServiceUtils.
        /// </summary>
        public PascalCasePropertyNameContractResolver () : base() {
        }

        protected override string ResolvePropertyName (string propertyName)
        {
            return ServiceUtils.UnderscoreWordsToPascalCase(propertyName);
        }
    }
}
