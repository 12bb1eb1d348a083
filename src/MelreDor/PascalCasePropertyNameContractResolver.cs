using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace MelreDor {
    public class PascalCasePropertyNameContractResolver : DefaultContractResolver {
        /// <summary>
        /// Passing true shares the contract cache across instances. Names are mapped through
        /// ServiceUtils.
        /// </summary>
        public PascalCasePropertyNameContractResolver () : base(true) {
        }

        protected override string ResolvePropertyName (string propertyName)
        {
            return ServiceUtils.UnderscoreWordsToPascalCase(propertyName);
        }
    }
}
