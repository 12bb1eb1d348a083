using UnityEngine;

namespace MelreDor
{
    public class Promo
    {
        static public string PromoPrefsKey = "promo_enabled";

        /// <summary>
        /// The cross promo is on until its settings toggle is stored as 0.
        /// </summary>
        public bool IsEnabled
        {
            get { return PlayerPrefs.GetInt(PromoPrefsKey, 1) != 0; }
        }
    }
}
