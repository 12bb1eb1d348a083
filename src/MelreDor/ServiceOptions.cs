/*
 * Component holding the ServiceMode, which Unity's Reset callback sets to Local.
 */
using UnityEngine;

namespace MelreDor
{
    public class ServiceOptions : MonoBehaviour
    {
        private void Reset()
        {
            Mode = ServiceMode.Local;
        }

        [SerializeField]
        public ServiceMode Mode;
    }
}
