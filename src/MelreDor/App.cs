using Newtonsoft.Json;
using MelreDor;

namespace MelreDor {
    /// <summary>
    /// These are public fields, which Json.NET serializes. CheckAppsAvailability sends and reads
    /// them.
    /// </summary>
    public class App
    {
        public string BundleId;
        public string Name;
        public bool Installed;
        
        public string UrlScheme; // LEGACY. Available for backwards compability.
        public string CompanyName; // LEGACY. Available for backwards compability.
    }
}
