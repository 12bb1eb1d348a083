/*
 * Component that shows and hides the settings tile through the native layer of Controller.Instance
 * and logs each change; Clear stops its coroutines.
 */
using UnityEngine;

namespace MelreDor
{
    public class Settings : MonoBehaviour
    {
        public delegate void SettingsChangedCallback();

        public void Awake()
        {
        }

        public void Clear()
        {
            StopAllCoroutines();
        }

        public void TurnContentOn(bool animated)
        {
            // animated only changes the log text; neither native call receives it.
            DebugUtil.Log("Settings -> Turn Content on " + (animated ? "animated" : string.Empty));
            Controller.Instance.Native.ShowSettingsTile();
        }

        public void TurnContentOff(bool animated)
        {
            DebugUtil.Log("Parents -> Turn Content off " + (animated ? "animated" : string.Empty));
            Controller.Instance.Native.HideSettingsTile();
        }
    }
}
