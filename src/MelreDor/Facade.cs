using System;
using System.Collections.Generic;
using UnityEngine;
using TelvelixPlatform;

#pragma warning disable 0067
namespace MelreDor
{
    /// <summary>
    /// Facade to provide simple interface to client applications.
    /// All calls should be accomplished through this facade.
    /// </summary>
    public class Facade
    {
        /// <summary>
        /// Single lock shared by every event accessor in the facade.
        /// </summary>
        static object Lock = new object();
        
        // prefix prepended to in-app event names
        static string InAppPrefix = "[In App]-";

        public static event Action OnPromoWebViewWillAppear
        {
            // Subscriptions are forwarded to the controller and not stored here, so a handler
            // added while the controller does not exist is dropped with no error and will never be
            // called.
            add
            {
                if (Controller.Instance)
                {
                    // The static lock serialises subscribe and unsubscribe calls made through this
                    // facade; changes made directly on the controller's events are not covered by
                    // it.
                    lock (Lock)
                    {
                        Controller.Instance.OnPromoWebViewWillAppear += value;
                    }
                }
            }
            // Removal likewise does nothing when the controller is missing, so a handler added to
            // one controller instance can only be removed while that instance is still current.
            remove
            {
                if (Controller.Instance)
                {
                    lock (Lock)
                    {
                        Controller.Instance.OnPromoWebViewWillAppear -= value;
                    }
                }
            }
        }

        public static event Action OnPromoWebViewDidDisappear
        {
            add
            {
                if (Controller.Instance)
                {
                    lock (Lock)
                    {
                        Controller.Instance.OnPromoWebViewDidDisappear += value;
                    }
                }
            }
            remove
            {
                if (Controller.Instance)
                {
                    lock (Lock)
                    {
                        Controller.Instance.OnPromoWebViewDidDisappear -= value;
                    }
                }
            }
        }

        public static event Action OnParentsWebViewWillAppear
        {
            add
            {
                if (Controller.Instance)
                {
                    lock (Lock)
                    {
                        Controller.Instance.OnParentsWebViewWillAppear += value;
                    }
                }
            }
            remove
            {
                if (Controller.Instance)
                {
                    lock (Lock)
                    {
                        Controller.Instance.OnParentsWebViewWillAppear -= value;
                    }
                }
            }
        }

        public static event Action OnParentsWebViewDidDisappear
        {
            add
            {
                if (Controller.Instance)
                {
                    lock (Lock)
                    {
                        Controller.Instance.OnParentsWebViewDidDisappear += value;
                    }
                }
            }
            remove
            {
                if (Controller.Instance)
                {
                    lock (Lock)
                    {
                        Controller.Instance.OnParentsWebViewDidDisappear -= value;
                    }
                }
            }
        }

        /// <summary>
        /// Forwards to the controller's OnWebViewDidAppear, which it raises on the web view's
        /// "will appear" callback, before the web view shows.
        /// </summary>
        public static event Action OnWebViewWillAppear
        {
            add
            {
                if (Controller.Instance)
                {
                    lock (Lock)
                    {
                        Controller.Instance.OnWebViewDidAppear += value;
                    }
                }
            }
            remove
            {
                if (Controller.Instance)
                {
                    lock (Lock)
                    {
                        Controller.Instance.OnWebViewDidAppear -= value;
                    }
                }
            }
        }

        public static event Action OnWebViewDidDisappear
        {
            add
            {
                if (Controller.Instance)
                {
                    lock (Lock)
                    {
                        Controller.Instance.OnWebViewDidDisappear += value;
                    }
                }
            }
            remove
            {
                if (Controller.Instance)
                {
                    lock (Lock)
                    {
                        Controller.Instance.OnWebViewDidDisappear -= value;
                    }
                }
            }
        }

        public static event Controller.WebNavigationCallback OnWebNavigation
        {
            add
            {
                if (Controller.Instance)
                {
                    lock (Lock)
                    {
                        Controller.Instance.OnWebNavigation += value;
                    }
                }
            }
            remove
            {
                if (Controller.Instance)
                {
                    lock (Lock)
                    {
                        Controller.Instance.OnWebNavigation -= value;
                    }
                }
            }
        }

        public static event Controller.DeferOpenWebCallback DeferOpenWebView
        {
            add
            {
                if (Controller.Instance)
                {
                    lock (Lock)
                    {
                        Controller.Instance.DeferOpenWebView += value;
                    }
                }
            }
            remove
            {
                if (Controller.Instance)
                {
                    lock (Lock)
                    {
                        Controller.Instance.DeferOpenWebView -= value;
                    }
                }
            }
        }
        
        /// <summary>
        /// Returns false instead of throwing when the controller does not exist.
        /// </summary>
        public static bool isVideoVisible
        {
            get
            {
                // The controller is tested through Unity's object truth check, so a destroyed
                // controller counts as absent and the property returns false.
                return (Controller.Instance && Controller.Instance.IsVideoPlaying);
            }
        }
		
        /// <summary>
        /// Track an event.
        /// If addInAppPrefix is true, prefixes "[In App]-" to eventName.
        /// </summary>
        public static void TrackEvent(string eventName, bool addInAppPrefix = true)
        {
            // The prefix is added on every call, so passing a name that already carries it gives a
            // doubled prefix.
            if (addInAppPrefix)
            {
                eventName = InAppPrefix + eventName;
            }

            // Unlike the event accessors and the GUI calls, this does not check the controller
            // first and throws if it is absent; the same holds for every method below that reads
            // Controller.Instance directly.
            Controller.Instance.Analytics.TrackEvent(eventName);
        }

        /// <summary>
        /// Shared cache for DeviceInfo; callers receive this same dictionary, so any edits they
        /// make are seen by every later caller.
        /// </summary>
        static Dictionary<string, object> deviceInfo = null;
        
        /// <summary>
        /// Returns dictionary of device properties.
        /// </summary>
        public static Dictionary<string, object> DeviceInfo()
        {
            // The native reference is fetched before the cache check, so a missing controller
            // fails here even when the cached dictionary already exists.
            Native nat = Controller.Instance.Native;
            // The dictionary is built once and cached for the process lifetime; later calls return
            // the same instance, so values that can change at run time, such as connection type,
            // orientation or time zone, keep their first-read values.
            if (deviceInfo == null) {
                deviceInfo = new Dictionary<string, object>();
                deviceInfo.Add("TotalMemory", nat.TotalMemory);
                deviceInfo.Add("BundleId", nat.BundleId);
                deviceInfo.Add("BundleVersion", nat.BundleVersion);
                deviceInfo.Add("BundleVersionCode", nat.BundleVersionCode);
                deviceInfo.Add("InternetConnectionType", nat.InternetConnectionType);
                deviceInfo.Add("Language", nat.Language);
                deviceInfo.Add("Locale", nat.Locale);
                deviceInfo.Add("PreferredLanguages", nat.PreferredLanguages);
                deviceInfo.Add("OperatingSystem", nat.OperatingSystem);
                deviceInfo.Add("OperatingSystemVersion", nat.OperatingSystemVersion);
                // Platform and ScreenOrientation are stored as their string names rather than as
                // values, so consumers compare against the name text.
                deviceInfo.Add("Platform", nat.Platform.ToString());
                deviceInfo.Add("PlatformFeatures", nat.PlatformFeatures);
                deviceInfo.Add("Region", nat.Region);
                deviceInfo.Add("ScreenDensity", nat.ScreenDensity);
                deviceInfo.Add("ScreenOrientation", nat.ScreenOrientation.ToString());
                deviceInfo.Add("ScreenHeight", nat.ScreenHeight);
                deviceInfo.Add("ScreenWidth", nat.ScreenWidth);
                deviceInfo.Add("ScreenAdjustedHeight", nat.ScreenAdjustedHeight);
                deviceInfo.Add("ScreenAdjustedWidth", nat.ScreenAdjustedWidth);
                deviceInfo.Add("TimeZone", nat.TimeZone);
                deviceInfo.Add("UrlScheme", nat.UrlScheme);
                deviceInfo.Add("VendorId", nat.VendorId);
                deviceInfo.Add("MelredorSdkVersion", Version.Current);
                deviceInfo.Add("AndroidDeviceArchitecture", nat.AndroidDeviceArchitecture);
            }

            return deviceInfo;
        }

        /// <summary>
        /// Track an event.
        /// If addInAppPrefix is true, prefixes "[In App]-" to eventName.
        /// </summary>
        public static void TrackEvent(string eventName, Dictionary<string, object> eventInfo, bool addInAppPrefix = true)
        {
            // Same prefixing rule as the overload without event details.
            if (addInAppPrefix)
            {
                eventName = InAppPrefix + eventName;
            }

            // The event details dictionary is passed through unchanged.
            Controller.Instance.Analytics.TrackEvent(eventName, eventInfo);
        }

        /// <summary>
        /// Plays the intro movie with the given file name.
        /// </summary>
        public static void PlayIntroMovie(string filename)
        {
            Controller.Instance.Native.PlayIntroMovie(filename);
        }

        /// <summary>
        /// Plays a movie located in Streaming Assets folder.
        /// </summary>
        public static void PlayMovie(string path, Color backgroundColor, float startTime = 0, VideoAspectMode aspectFit = VideoAspectMode.AspectFit, bool isStreamingAsset = true)
        {
            Controller.Instance.Native.PlayMovie(path, backgroundColor, startTime, aspectFit, isStreamingAsset);
        }

        /// <summary>
        /// Properties:
        /// Path - path to movie file
        /// Background Color
        /// Aspect - fit video to screen method
        /// IsStreamingAsset - indicates whether the given file path is specified in the Streaming Assets folder
        /// CloseButton - enables display of close button
        /// CloseOnTouch - enables ability to close movie by tapping
        /// CloseOnFinish - close movie once completed
        /// ShowMediaControls - rewind/ff/play/pause iff video not full screen
        /// </summary>
        public static void PlayMovieWithProperties(string path, Color backgroundColor, float startTime, VideoAspectMode aspect, bool isStreamingAsset, bool closeButton=false, bool closeOnTouch=false, bool closeOnFinish=true, bool showMediaControls=false)
        {
            Controller.Instance.Native.PlayMovieWithProperties(path, backgroundColor, startTime, aspect, isStreamingAsset, closeButton, closeOnTouch, closeOnFinish, showMediaControls);
        }

        /// <summary>
        /// Opens a WebView for using the URL provided in the window.
        /// </summary>
        public static void OpenWebView(string url)
        {
            Controller.Instance.Native.OpenWebView(url);
        }

        /// <summary>
        /// Has the cross promo been disabled by the configuration?
        /// Useful to work out if the promo tile appears or disappears.
        /// </summary>
        public static bool IsCrossPromoEnabled()
        {
            return Controller.Instance.Promo.IsEnabled;
        }
        
        /// <summary>
        /// Opens a Native WebView for using the URL provided in the window.
        /// </summary>
        public static void OpenNativeWebView(string url)
        {
            Controller.Instance.Native.OpenNativeWebView(url);
        }
        
        /// <summary>
        /// Checks if the parental lock overlay is visible
        /// </summary>
        /// <returns>returns true if the overlay is visible</returns>
        public static bool IsParentalLockVisible()
        {
            return Controller.Instance.Native.isParentalLockVisible;
        }

        /// <summary>
        /// Closes webview.
        /// </summary>
        public static void CloseWebView()
        {
            Controller.Instance.Native.CloseWebView();
        }

        /// <summary>
        /// Determines if a modal webview is currently open.
        /// </summary>
        public static bool IsModalOpen()
        {
            // Either webview counts as modal, so this is true while the parent-gated view or the
            // plain view is visible.
            return Controller.Instance.Native.isParentsWebViewVisible || Controller.Instance.Native.isWebViewVisible;
        }

        /// <summary>
        /// Opens a parent gate locked WebView with the given URL.
        /// </summary>
        public static void OpenParentalLockedWebView(string url)
        {
            // The parent-gated view is always opened at once, never deferred.
            Controller.Instance.Native.OpenParentsWebView(url: url, defer: false);
        }

        /// <summary>
        /// Returns the ProductInfo object for this application.
        /// </summary>
        public static ProductInfo ProductInfo()
        {
            return Controller.Instance.ProductInfo;
        }

        /// <summary>
        /// Queries whether the device has the app requested by specified bundle identifier.
        /// <para>If called from the editor, this function always returns false.</para>
        /// <para>Android: Check if the app is installed.</para>
        /// <para>IOS: Check if the app has a supported URL scheme and the system is able to open that URL.</para>
        /// </summary>
        /// <param name="bundleID">For Android: Bundle ID of the app to check. For iOS: Url scheme of the app to check.</param>
        static public bool IsAppInstalled(string bundleID)
        {
            // The check goes through the analytics component, not the native one.
            return Controller.Instance.Analytics.IsAppInstalled(bundleID);
        }

        /// <summary>
        /// Returns the current active platform.
        /// </summary>
        public static TelvelixPlatform.Platform GetActivePlatform()
        {
            // Reads the platform utility directly and does not depend on the controller.
            return PlatformUtil.ActivePlatform;
        }

        /// <summary>
        /// Sends the given details string to CrashLytics
        /// </summary>
        public static void SendDetailsToCrashLytics(string str)
        {
            Controller.Instance.Native.SendDetailsToCrashLytics(str);
        }
        
        /// <summary>
        /// Set whether the webview autorotation is animated.
        /// </summary>
        static public void SetUseAnimatedAutorotation(bool useAnimatedAutorotation)
        {
            Controller.Instance.Native.SetUseAnimatedAutorotation(useAnimatedAutorotation);
        }

        /// <summary>
        /// Notifies plugin of OnApplicationStart
        /// </summary>
        public static void OnApplicationStart()
        {
            // Does nothing when the controller is missing, so this is safe to call before the
            // controller exists.
            if (Controller.Instance)
                Controller.Instance.OnApplicationStart();
        }

        /// <summary>
        /// Shows the toolkit's menus; hidePromo keeps the promo hidden while the rest are shown.
        /// Does nothing without a controller.
        /// </summary>
        public static void ShowGUI(bool animated=false, bool hidePromo=false)
        {
            if (Controller.Instance)
                Controller.Instance.ShowGUI(animated, hidePromo);
        }

        /// <summary>
        /// Hides the toolkit's menus; does nothing without a controller.
        /// </summary>
        public static void HideGUI(bool animated=false)
        {
            if (Controller.Instance)
                Controller.Instance.HideGUI(animated);
        }
    }
}
#pragma warning restore 0067
