/*
 * Holds options for parents content that are set in the Unity inspector: an enable flag that
 * starts true, plus app and browser URLs.
 */
using UnityEngine;

using Newtonsoft.Json.Linq;


namespace MelreDor
{
    public class ParentsOptions : MonoBehaviour
    {
        [SerializeField]
        public bool IsEnabled = true;
        [SerializeField]
        public string AppUrl;
        [SerializeField]
        public string BrowserUrl;
       
        void Reset()
        {
       }
    }
}
