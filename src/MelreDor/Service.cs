using Newtonsoft.Json;

namespace MelreDor
{
    public class Service
    {
        /// <summary>
        /// C# names go to JSON as lower case words joined by underscores, and back.
        /// </summary>
        public static JsonSerializerSettings CSharpToJsonSettings = new JsonSerializerSettings
        {
            ContractResolver = new UnderscoreLowerCasePropertyNameContractResolver()
        };

        public ServicePromoData PromoData { get; private set; }

        public Service()
        {
            PromoData = new ServicePromoData();
        }
    }
}
