/*
 * Sets up the SDK's root object in Awake: it becomes Instance, is kept across scene loads, adds
 * Native, Settings and Parents as components of its own game object and builds Analytics over that
 * Native together with Promo and Service. The Invoke methods set Native's visibility flags and the
 * parental lock for the native views before they raise the matching event. ShowGUI and HideGUI
 * switch the settings tile, the parents tile and the promo tile together. Every member that
 * reaches Native needs Awake to have run first, since Native is null until then.
 */
using System;
using UnityEngine;
using TelvelixPlatform;

namespace MelreDor
{
    /// <summary>
    /// Root of the SDK. It lives across scenes, holds the Android bridge, the tiles and the analytics,
    /// and takes the calls that the Java side makes back by method name.
    /// </summary>
    public class Controller : MonoBehaviour
    {
        public delegate void WebNavigationCallback(string url);
        public delegate void DeferOpenWebCallback(string url);

        /// <summary>
        /// Set by each Awake, so the last Controller to wake is the one held.
        /// </summary>
        public static Controller Instance { get; private set; }

        public event Action OnPromoWebViewWillAppear;
        public event Action OnPromoWebViewDidDisappear;
        public event Action OnParentsWebViewWillAppear;
        public event Action OnParentsWebViewDidDisappear;
        public event Action OnWebViewDidAppear;
        public event Action OnWebViewDidDisappear;
        public event WebNavigationCallback OnWebNavigation;
        public event DeferOpenWebCallback DeferOpenWebView;

        public Native Native { get; private set; }
        public Analytics Analytics { get; private set; }
        public Promo Promo { get; private set; }
        public Service Service { get; private set; }
        public bool IsVideoPlaying { get; internal set; }

        Settings settings;
        Parents parents;
        bool started;

        public ProductInfo ProductInfo
        {
            // Looked up again from Native's bundle id on every read, not kept.
            get { return PlatformUtil.GetActiveProductInfo(Native.BundleId); }
        }

        void Awake()
        {
            Instance = this;
            DontDestroyOnLoad(gameObject);
            Native = gameObject.AddComponent<Native>();
            settings = gameObject.AddComponent<Settings>();
            parents = gameObject.AddComponent<Parents>();
            Analytics = new Analytics(Native);
            Promo = new Promo();
            Service = new Service();
        }

        /// <summary>
        /// Both the world picker and the cross promo call this, so the tiles are preloaded once.
        /// </summary>
        public void OnApplicationStart()
        {
            if (started)
            {
                return;
            }
            started = true;
            Native.PreLoadSettingsTile();
            Native.PreLoadParentsWebView();
            Native.PreLoadPromoWebView();
            Native.PreLoadPromoTile();
        }

        public void ShowGUI(bool animated, bool hidePromo)
        {
            settings.TurnContentOn(animated);
            parents.TurnContentOn(animated);
            // The promo tile appears only when the caller allows it and the promo_enabled pref is
            // not stored as 0; HideGUI hides it either way.
            if (!hidePromo && Promo.IsEnabled)
            {
                Native.ShowPromoTile();
            }
        }

        public void HideGUI(bool animated)
        {
            settings.TurnContentOff(animated);
            parents.TurnContentOff(animated);
            Native.HidePromoTile(animated);
        }

        public void InvokeOnPromoWebViewWillAppear(string message)
        {
            // Native's flag is set before subscribers run, so a handler that reads it already sees
            // the view as shown.
            Native.isPromoWebViewVisible = true;
            Raise(OnPromoWebViewWillAppear);
        }

        public void InvokeOnPromoWebViewDidDisappear(string message)
        {
            Native.isPromoWebViewVisible = false;
            Raise(OnPromoWebViewDidDisappear);
        }

        /// <summary>
        /// The parents web view opens behind the parental gate, so the lock shows while it is up.
        /// </summary>
        public void InvokeOnParentsWebViewWillAppear(string message)
        {
            Native.isParentsWebViewVisible = true;
            ParentalLock.visible = true;
            Raise(OnParentsWebViewWillAppear);
        }

        public void InvokeOnParentsWebViewDidDisappear(string message)
        {
            Native.isParentsWebViewVisible = false;
            ParentalLock.visible = false;
            Raise(OnParentsWebViewDidDisappear);
        }

        public void InvokeOnWebViewWillAppear(string message)
        {
            Native.isWebViewVisible = true;
            // Raises OnWebViewDidAppear, since plain web views have no separate will-appear event.
            Raise(OnWebViewDidAppear);
        }

        public void InvokeOnWebViewDidDisappear(string message)
        {
            Native.isWebViewVisible = false;
            Raise(OnWebViewDidDisappear);
        }

        /// <summary>The movie that Native plays as a view has closed.</summary>
        public void InvokeOnVideoDidDisappear(string message)
        {
            IsVideoPlaying = false;
        }

        public void InvokeOnWebNavigation(string url)
        {
            // Calls the handlers only when one is subscribed, passing the url through unchanged.
            if (OnWebNavigation != null)
            {
                OnWebNavigation(url);
            }
        }

        public void InvokeDeferOpenWebView(string url)
        {
            if (DeferOpenWebView != null)
            {
                DeferOpenWebView(url);
            }
        }

        /// <summary>
        /// Takes the event's current value as an argument, so the null check and the call work on
        /// the same handler list even if subscribers change in between.
        /// </summary>
        static void Raise(Action handlers)
        {
            if (handlers != null)
            {
                handlers();
            }
        }
    }
}
