/*
 * Builds service endpoint URLs from a base URL that can be overridden in PlayerPrefs under the key
 * held in playerPrefsBaseUrl, falling back to BaseUrlDefault.
 */
using UnityEngine;

namespace MelreDor
{
    public static class ServiceDebug
    {
        public static string playerPrefsBaseUrl = "MelreDorBaseUrl";
        public static string BaseUrlDefault = "https://crosspromo-api-stage.example";

        public static string BaseUrl
        {
            get
            {
                if (PlayerPrefs.HasKey(playerPrefsBaseUrl))
                    return PlayerPrefs.GetString(playerPrefsBaseUrl);
                return BaseUrlDefault;
            }
            set
            {
                // The override is persisted. ConfigUrl and PromoUrl read BaseUrl on every access,
                // so they pick up a new value at once.
                PlayerPrefs.SetString(playerPrefsBaseUrl, value);
            }
        }

        public static string ConfigUrl
        {
            get
            {
                return BaseUrl + "/api/appList";
            }
        }

        public static string PromoUrl
        {
            get
            {
                return BaseUrl + "/api/titleTile";
            }
        }
    }
}
