/*
 * Gates the parents content behind a PlayerPrefs switch and forwards show and hide requests to
 * Native through Controller.Instance. A missing key reads as 1, so the content is on by default.
 * Turning content on checks the switch, but turning it off does not.
 */
using UnityEngine;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace MelreDor {
    public class Parents : MonoBehaviour
    {
        /// <summary>
        /// An int is stored under this key, and any non-zero value counts as enabled.
        /// </summary>
        static public string ParentsPrefsKey = "parents_enabled";

        public delegate void ParentsCallback(Parents parents);

        public string Error { get; protected set; }

        public string ImageUrl {
            get {
                return null;
            }
        }

        public bool ForParentsEnabled {
            get {
                return PlayerPrefs.GetInt(ParentsPrefsKey, 1) != 0;
            }
        }

        public void Awake()
        {
        }

        public void Clear()
        {
            // Stops every coroutine started on this component, then clears the error.
            StopAllCoroutines();
            Error = null;
        }

        public void Load()
        {
        }

        public void TurnContentOn(bool animated)
        {
            //  - Immediately return if For Parents content is not allowed.
            if (!this.ForParentsEnabled) {
                return;
            }
            DebugUtil.Log("Parents -> Turn Content on " + (animated ? "animated" : string.Empty));
            // Ask native side to show appropriate content.
            Controller.Instance.Native.ShowParentsTile(animated);
        }

        public void TurnContentOff(bool animated)
        {
            // Ask native side to hide eventually visible content.
            Controller.Instance.Native.HideParentsTile(animated);
        }
    }
}
