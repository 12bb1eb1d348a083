using UnityEngine;

namespace MelreDor
{
    /// <summary>
    /// The toggles of the native settings tile. Each is an int in PlayerPrefs, 1 for on, which the
    /// tile and the game share.
    /// </summary>
    public static class AndroidSettings
    {
        public class ToggleSetting
        {
            public readonly string PrefsKey;
            public readonly bool DefaultOn;

            public ToggleSetting(string prefsKey, bool defaultOn)
            {
                PrefsKey = prefsKey;
                DefaultOn = defaultOn;
            }
        }

        /// <summary>
        /// A toggle that has no value yet gets its default; a stored choice stays.
        /// </summary>
        public static void RegisterSetting(ToggleSetting setting)
        {
            if (!PlayerPrefs.HasKey(setting.PrefsKey))
            {
                PlayerPrefs.SetInt(setting.PrefsKey, setting.DefaultOn ? 1 : 0);
            }
        }
    }
}
