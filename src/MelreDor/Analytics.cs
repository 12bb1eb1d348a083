using System.Collections.Generic;

namespace MelreDor
{
    /// <summary>
    /// Events go to Mixpanel through the Android bridge.
    /// </summary>
    public class Analytics
    {
        readonly Native native;

        public Analytics(Native native)
        {
            this.native = native;
        }

        public void TrackEvent(string eventName)
        {
            native.MixpanelEvent(eventName, null);
        }

        public void TrackEvent(string eventName, Dictionary<string, object> eventInfo)
        {
            native.MixpanelEvent(eventName, eventInfo);
        }

        /// <summary>
        /// Asks the device about one app; no answer counts as not installed.
        /// </summary>
        public bool IsAppInstalled(string bundleId)
        {
            List<App> apps = native.CheckAppsAvailability(new List<App> { new App { BundleId = bundleId } });
            return apps != null && apps.Exists(app => app.BundleId == bundleId && app.Installed);
        }
    }
}
