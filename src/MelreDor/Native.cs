/*
 * Exposes Android app, device, screen and analytics data to Unity, and drives native tiles, web
 * views and movies, by calling Java plugin classes through JNI. Each Java handle sits in a field
 * that a private lazy property fills on first use, so no handle exists until a public member needs
 * it. The values themselves are not cached: each property read makes a fresh Java or Unity call.
 * The web view openers choose their path from the OS version that Java reports, 19 or above versus
 * below. Tile Show and Hide methods keep public visibility flags in step with their Java calls,
 * and the Ready flags are set by the On...ReadyToShow methods, which the PreLoad methods call
 * directly.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json;
using MelreDor;
using Newtonsoft.Json.Serialization;
using Newtonsoft.Json.Linq;

namespace MelreDor
{
    public class Native : MonoBehaviour
    {
        /// <summary>
        /// Each handle stays null until its lazy property below first builds it, and is then
        /// reused. NonSerialized keeps these fields from being stored with the component.
        /// </summary>
        [System.NonSerialized] AndroidJavaObject m_AndroidActivity = null;
        [System.NonSerialized] AndroidJavaObject m_AndroidDeviceInfo = null;
        [System.NonSerialized] AndroidJavaObject m_AndroidDebug = null;
        [System.NonSerialized] AndroidJavaObject m_AndroidMixpanel = null;
        [System.NonSerialized] AndroidJavaObject m_AndroidSettingsTile = null;
        [System.NonSerialized] AndroidJavaObject m_AndroidParentsWebView = null;
        [System.NonSerialized] AndroidJavaObject m_AndroidParentsTile = null;
        [System.NonSerialized] AndroidJavaObject m_AndroidPromoWebView = null;
        [System.NonSerialized] AndroidJavaObject m_AndroidWebView = null;
        [System.NonSerialized] AndroidJavaObject m_AndroidPromoTile = null;
        [System.NonSerialized] AndroidJavaObject m_AndroidNativeBridge = null;

        /// <summary>
        /// InternetConnectionType returns these names as strings from ToString, for example "WIFI".
        /// </summary>
        public enum ConnectivityType
        {
            WIFI,
            DATA,
            NONE
        };

        public string BundleId {
            get {
                // Asks Java again on every read, passing the current activity. UrlScheme and
                // AnalyticsName both build on this value.
                return AndroidDeviceInfo.CallStatic<string>("getAppBundleId", AndroidActivity);
            }
        }

        public string AppStoreName {
            get {
                var packageName = AndroidDeviceInfo.CallStatic<string>("getAppStoreName", AndroidActivity);

                // Maps the installer package name reported by Java to a short store label. Any
                // other package is returned unchanged, and a null name falls to default and comes
                // back as null.
                switch(packageName)
                {
                    case "com.amazon.venezia":
                        return "Amazon";
                    case "com.android.vending":
                        return "GooglePlay";
                    default:
                        return packageName;
                }
            }
        }


        public string BundleVersion {
            get {
                return AndroidDeviceInfo.CallStatic<string>("getAppVersionName", AndroidActivity).ToString();
            }
        }

        public string BundleVersionCode {
            get {
                // Java returns the version code as an int, which is turned into its decimal text
                // here; for example, 42 gives "42".
                return AndroidDeviceInfo.CallStatic<int>("getAppVersionCode", AndroidActivity).ToString();
            }
        }

        public string AndroidDeviceArchitecture {
            get {
                return AndroidDeviceInfo.CallStatic<string>("getArchitecture");
            }
        }

        public string DisplayName {
            get {
                return AndroidDeviceInfo.CallStatic<string>("getAppDisplayName", AndroidActivity);
            }
        }

        public string AnalyticsName {
            get {
                // Looks up the product entry by this app's bundle id. pi is dereferenced without a
                // null check, so a null result from the lookup makes the next line throw.
                TelvelixPlatform.ProductInfo pi = TelvelixPlatform.PlatformUtil.GetActiveProductInfo(this.BundleId);
                // Shortened display name as used for e.g. Mixpanel tagging may not be specified.
                // Just show full display name then.
                if ((pi.AnalyticsName == null) || (pi.AnalyticsName.Trim().Length <= 0)) {
                    return DisplayName;
                }
                return pi.AnalyticsName;
            }
        }        

        public string UrlScheme {
            get {
                // Same string as BundleId, with one Java call per read.
                return BundleId;
            }
        }

        public void EnableDebugMode ()
        {
            // The debug toggles and IsDebuggingEnabled call static methods on the Java logging
            // class, and no debug state is kept on the C# side.
            AndroidDebug.CallStatic ("enableDebugging");
        }
        
        public void DisableDebugMode ()
        {
            AndroidDebug.CallStatic ("disableDebugging");
        }

        public bool IsDebuggingEnabled {
            get {
                return AndroidDebug.CallStatic<bool> ("isDebuggingEnabled");
            }
        }


        public string Manufacturer {
            get {
                return AndroidDeviceInfo.CallStatic<string> ("getManufacturer");
            }
        }

        public string DeviceModel {
            get {
                // Unlike Manufacturer and Brand, which ask Java, the model and device name come
                // from Unity's SystemInfo.
                return UnityEngine.SystemInfo.deviceModel;
            }
        }

        public string DeviceName {
            get {
                return UnityEngine.SystemInfo.deviceName;
            }
        }

        public string Brand {
            get {
                return AndroidDeviceInfo.CallStatic<string> ("getBrand");
            }
        }

        public long TotalMemory {
            get {
                return AndroidDeviceInfo.CallStatic<long> ("totalMemory", AndroidActivity);
            }
        }

        public long AvailableMemory {
            get {
                return AndroidDeviceInfo.CallStatic<long> ("availableMemory", AndroidActivity);
            }
        }

        public string LowMemory {
            get {
                // Lowercased, so callers get "true" or "false" rather than the "True" or "False"
                // that bool.ToString gives.
                return AndroidDeviceInfo.CallStatic<bool> ("isLowMemory", AndroidActivity).ToString().ToLower();
            }
        }

        public List<App> CheckAppsAvailability (List<App> apps) {
            // Round-trips the list through Java as JSON. Apps are serialized with
            // Service.CSharpToJsonSettings, Java returns its own JSON list, and that list is
            // parsed back with the same settings. The result is a new list of new App objects;
            // fields such as Installed hold whatever the returned JSON carries, and the input list
            // is not updated.
            string appsJSON = JsonConvert.SerializeObject(apps, Formatting.None, Service.CSharpToJsonSettings);

            DebugUtil.Log("Sending serialized app list to native:\n" + appsJSON);

            string returnedData = AndroidDeviceInfo.CallStatic<string>("getInstalledAppsWithPackageNames", AndroidActivity, appsJSON);
            List<App> returnValue = JsonConvert.DeserializeObject<List<App> >(returnedData, Service.CSharpToJsonSettings);
            return returnValue;
        }

        public string InternetConnectionType {
            get {
                // Local area network counts as WIFI and carrier data as DATA; anything else,
                // including not reachable, gives NONE.
                switch( Application.internetReachability )
                {
                    case NetworkReachability.ReachableViaLocalAreaNetwork:
                        return ConnectivityType.WIFI.ToString();
                    case NetworkReachability.ReachableViaCarrierDataNetwork:
                        return ConnectivityType.DATA.ToString();
                    default:
                        return ConnectivityType.NONE.ToString();
                }
            }
        }

        public string Locale {
            get {
                // Joins the results of two separate Java calls; for example, "en" and "US" give
                // "en-US".
                return Language + "-" + Region;
            }
        }

        public string Language {
            get {
                return AndroidDeviceInfo.CallStatic<string>("getLanguage");
            }
        }

        public TelvelixPlatform.Platform Platform {
            get {
                // A fixed value, whatever AppStoreName reports.
                return TelvelixPlatform.Platform.GooglePlay;
            }
        }

        public string Region {
            get {
                return AndroidDeviceInfo.CallStatic<string>("getCountry");
            }
        }
        
        public string[] PreferredLanguages {
             get {
                 // Holds one entry, the Locale string, rebuilt on each read.
                 return new string[] { Locale };
             }
        }

        public string OperatingSystem {
             get {
                 return "Android";
             }
        }

        public string OperatingSystemVersion {
            get {
                // Java returns the OS version as an int, which is returned here as its decimal
                // text. The web view methods compare the same Java value against 19.
                return AndroidDeviceInfo.CallStatic<int> ("getOSVersion").ToString();
            }
        }

        public bool HasCamera {
            get {
                return AndroidDeviceInfo.CallStatic<bool> ("hasCamera", AndroidActivity);
            }
        }

        public bool HasFrontCamera {
            get {
                return AndroidDeviceInfo.CallStatic<bool> ("hasFrontCamera", AndroidActivity);
            }
        }

        public bool HasRearCamera {
            get {
                return AndroidDeviceInfo.CallStatic<bool> ("hasRearCamera", AndroidActivity);
            }
        }

        public Dictionary<string, string> PlatformFeatures {
            get {
                // Builds a new dictionary on each read with five keys, each set to the text "true"
                // or "false". The camera entry costs a Java call through HasCamera, while the
                // other four read Unity's SystemInfo.
                string AccelerometerKey = "Accelerometer";
                string GyroscopeKey = "Gyroscope";
                string LocationServiceKey = "Location Service";
                string VibrationKey = "Vibration";
                string HasCameraKey = "Has Camera";
                string TrueValue = "true";
                string FalseValue = "false";
                
                Dictionary<string, string> features = new Dictionary<string, string>();
                
                if (UnityEngine.SystemInfo.supportsAccelerometer) {
                    features.Add(AccelerometerKey, TrueValue);
                }
                else {
                    features.Add(AccelerometerKey, FalseValue);
                }
                
                if (UnityEngine.SystemInfo.supportsGyroscope) {
                    features.Add(GyroscopeKey, TrueValue);
                }
                else {
                    features.Add(GyroscopeKey, FalseValue);
                }
                
                if (UnityEngine.SystemInfo.supportsLocationService) {
                    features.Add(LocationServiceKey, TrueValue);
                }
                else {
                    features.Add(LocationServiceKey, FalseValue);
                }
                
                if (UnityEngine.SystemInfo.supportsVibration) {
                    features.Add(VibrationKey, TrueValue);
                }
                else {
                    features.Add(VibrationKey, FalseValue);
                }
                
                // The branch order is inverted compared with the checks above, but the mapping is
                // the same: no camera gives "false".
                if (!this.HasCamera) {
                    features.Add(HasCameraKey, FalseValue);
                }
                else {
                    features.Add(HasCameraKey, TrueValue);
                }
                
                return features;
            }
        }

        public float ScreenDensity {
            get {
                // Unity reports 0 here when the device gives no density.
                return Screen.dpi;
            }
        }

        public ScreenOrientation ScreenOrientation {
            get {
                return UnityEngine.Screen.orientation;
            }
        }

        public int ScreenHeight {
            get {
                return UnityEngine.Screen.height;
            }
        }

        public int ScreenWidth {
            get {
                return UnityEngine.Screen.width;
            }
        }

        public int ScreenAdjustedHeight {
            get {
                // The adjusted height and width are the same values as the raw Screen height and
                // width; no insets or scaling are applied.
                return UnityEngine.Screen.height;
            }
        }

        public int ScreenAdjustedWidth {
            get {
                return UnityEngine.Screen.width;
            }
        }

        public string TimeZone {
            get {
                return AndroidDeviceInfo.CallStatic<string>("getTimeZone");
            }
        }

        public string VendorId {
            get {
                return AndroidDeviceInfo.CallStatic<string>("getAndroidId");
            }
        }

        public void PlayIntroMovie(string filename)
        {
            // Asks the Java bridge for the SDK level on every call. At 19 or above the bridge
            // plays the file; below that, Unity's full-screen player shows it on white, stops on
            // any touch, and fits it with its aspect kept.
            if(AndroidNativeBridge.CallStatic<int>("GetSdkLevel") >= 19)
            {
                AndroidNativeBridge.Call("PlayIntroMovie", filename);
            } else {
                Handheld.PlayFullScreenMovie(filename, Color.white, FullScreenMovieControlMode.CancelOnInput, FullScreenMovieScalingMode.AspectFit);
            }
        }

        public void PlayMovie(string path, Color backgroundColor, float startTime, VideoAspectMode aspect, bool isStreamingAsset) {
            // The Java call receives the color as four float channels (r, g, b, a) and the aspect
            // mode as its int value. IsVideoPlaying is set as soon as the call returns, without
            // waiting for playback to start.
            AndroidNativeBridge.Call("PlayMovieAsView", path, backgroundColor.r, backgroundColor.g, backgroundColor.b, backgroundColor.a, startTime, (int)aspect, isStreamingAsset);
            Controller.Instance.IsVideoPlaying = true;
        }

        public void PlayMovieWithProperties(string path, Color backgroundColor, float startTime, VideoAspectMode aspect, bool isStreamingAsset, bool closeButton = false, bool closeOnTouch = false, bool closeOnFinish = true, bool showMediaControls = false) {
            // Same bridge method as PlayMovie, with four more flags appended. The defaults close
            // the movie on finish and show no close button, no close-on-touch and no media
            // controls.
            AndroidNativeBridge.Call("PlayMovieAsView", path, backgroundColor.r, backgroundColor.g, backgroundColor.b, backgroundColor.a, startTime, (int)aspect, isStreamingAsset, closeButton, closeOnTouch, closeOnFinish, showMediaControls);
            Controller.Instance.IsVideoPlaying = true;
        }

        public bool HasMixpanel {
            get {
                return true;
            }
        }

        public void MixpanelEvent (string name, Dictionary<string, object> properties)
        {
            // A null or empty dictionary sends the plain event. Otherwise the properties go to
            // Java as compact JSON text, for example {"level":3}.
            if (properties == null || properties.Count == 0) {
                AndroidMixpanel.CallStatic ("trackEvent", name);
            } else {
                string jsonString = JsonConvert.SerializeObject (properties, Formatting.None);
                AndroidMixpanel.CallStatic ("trackEventWithProperties", name, jsonString);
            }
        }

        public void MixpanelTimeEvent(string name)
        {
            DebugUtil.Log("Mixpanel Time event is not implemented yet for UNITY_ANDROID");
        }

        /// <summary>
        /// The getter and the setter each make one Java call, and the id is not kept in C#.
        /// </summary>
        public string MixpanelId {
            get {
                return AndroidMixpanel.CallStatic<string> ("getDistinctID");
            }
            set {
                AndroidMixpanel.CallStatic ("setDistinctID", value);
            }
        }

        public Dictionary<string, object> MixpanelProperties {
            set {
                // Write-only. The dictionary is serialized to compact JSON and handed to Java as
                // super properties.
                AndroidMixpanel.CallStatic ("registerSuperProperties", JsonConvert.SerializeObject (value, Formatting.None));
            }
        }

        public string MixpanelToken { 
            set {
                DebugUtil.Log("calling initializeMixPanelWithToken");
                // Every assignment makes another initialize call with the activity and the token.
                AndroidMixpanel.CallStatic("initializeMixPanelWithToken", AndroidActivity, value);
            }
        }

        // webview for parents popup
        private AndroidJavaObject AndroidParentsWebView {
            get {
                // Created once, with the Java class chosen by the OS version at first access. At
                // 19 or above it uses the SDK web view with three boolean flags; below that it
                // uses the other web view with one string flag. The open methods use this object
                // only below 19.
                if(m_AndroidParentsWebView == null) {
                    if(AndroidDeviceInfo.CallStatic<int>("getOSVersion") >= 19) {
                        m_AndroidParentsWebView = new AndroidJavaObject ("com.draletra.sdkwebview.SDKWebView", "parentsDialogFragment", "InvokeOnParentsWebViewWillAppear", "InvokeOnParentsWebViewDidDisappear", true, true, true);
                    } else {
                        m_AndroidParentsWebView = new AndroidJavaObject ("com.draletra.xwalk.WebView", "parentsDialogFragment", "InvokeOnParentsWebViewWillAppear", "InvokeOnParentsWebViewDidDisappear", "true");
                    }
                }
                return m_AndroidParentsWebView;
            }
        }
        public bool isWebViewVisible {get;set;}   
        public bool isPromoWebViewVisible {get;set;}   
        public bool isParentsWebViewVisible {get;set;}
        // webview for promo popup
        private AndroidJavaObject AndroidPromoWebView {
          get {
              if (m_AndroidPromoWebView == null) {   
                  // The promo variant passes false where the parents one passes true. Below 19 it
                  // also adds a second string flag.
                  if(AndroidDeviceInfo.CallStatic<int>("getOSVersion") >= 19) {
                      m_AndroidPromoWebView = new AndroidJavaObject ("com.draletra.sdkwebview.SDKWebView", "promoDialogFragment", "InvokeOnPromoWebViewWillAppear", "InvokeOnPromoWebViewDidDisappear", false, true, true);
                  } else {
                      m_AndroidPromoWebView = new AndroidJavaObject ("com.draletra.xwalk.WebView", "promoDialogFragment", "InvokeOnPromoWebViewWillAppear", "InvokeOnPromoWebViewDidDisappear", "false", "true");
                  }
              }
              return m_AndroidPromoWebView;
            }
        }

        // webview for general popup 
        private AndroidJavaObject AndroidWebView {
            get {
              if (m_AndroidWebView == null) {   
                        m_AndroidWebView = new AndroidJavaObject ("com.draletra.sdkwebview.SDKWebView", "webDialogFragment", "InvokeOnWebViewWillAppear", "InvokeOnWebViewDidDisappear", false, true, true);
              }
              return m_AndroidWebView;
            }
        }
        
        private AndroidJavaObject AndroidSettingsTile {
            get {
                if (m_AndroidSettingsTile == null) {
                    // Each tile object is built once with the current activity and then reused for
                    // every Show, Hide and setEnabled call.
                    m_AndroidSettingsTile = new AndroidJavaObject ("com.draletra.settings.SettingsTile", AndroidActivity);
                }
                return m_AndroidSettingsTile;
            }
        }
        
        private AndroidJavaObject AndroidParentsTile {
            get {
                if (m_AndroidParentsTile == null) {
                    m_AndroidParentsTile = new AndroidJavaObject ("com.draletra.parents.ParentsTile", AndroidActivity);
                }
                return m_AndroidParentsTile;
            }
        }

        private AndroidJavaObject AndroidPromoTile {
            get {
                if (m_AndroidPromoTile == null) {
                    m_AndroidPromoTile = new AndroidJavaObject ("com.draletra.crosspromo.PromoTile", AndroidActivity);
                }
                return m_AndroidPromoTile;
            }
        }

        private AndroidJavaObject AndroidNativeBridge {
            get {
                // This handle is a Java singleton fetched through getInstance. The temporary class
                // handle is disposed by the using block, while the returned instance is kept. If
                // getInstance returns null, the field stays null and the next access tries again.
                if (m_AndroidNativeBridge == null)
                {
                    using (AndroidJavaClass ajc = new AndroidJavaClass("com.draletra.NativeBridge"))
                    {
                        DebugUtil.Log("Fetching NativeBridge singleton");
                        m_AndroidNativeBridge = ajc.CallStatic<AndroidJavaObject>("getInstance");
                        DebugUtil.Log("Singleton -> " + (m_AndroidNativeBridge != null ? "alive" : "null"));
                    }
                }
                return m_AndroidNativeBridge;
            }
        }
        
        private AndroidJavaObject AndroidActivity {
            get {
                // Reads UnityPlayer.currentActivity once and caches it. Many of the device info
                // calls pass this activity as their first argument.
                if (m_AndroidActivity == null) {
                    AndroidJavaClass activity = new AndroidJavaClass ("com.unity3d.player.UnityPlayer");
                    m_AndroidActivity = activity.GetStatic<AndroidJavaObject> ("currentActivity");
                }
                return m_AndroidActivity;
            }
        }

        private AndroidJavaObject AndroidMixpanel {
            get {
                // Holds a class handle rather than an instance, which is why every analytics call
                // here is CallStatic. The ?? operator builds it only on first use.
                m_AndroidMixpanel = m_AndroidMixpanel ?? new AndroidJavaClass ("com.draletra.plugin.Mixpanel");
                return m_AndroidMixpanel;
            }
        }

        private AndroidJavaObject AndroidDeviceInfo {
           get {
                // The same lazy pattern as the analytics handle: a static class handle, created on
                // first use.
                m_AndroidDeviceInfo = m_AndroidDeviceInfo ?? new AndroidJavaClass ("com.draletra.plugin.AndroidDeviceInfo");
                return m_AndroidDeviceInfo;
            }
        }

        private AndroidJavaObject AndroidDebug {
           get {
                if (m_AndroidDebug == null) {
                    m_AndroidDebug = new AndroidJavaClass ("com.draletra.Logging");
                }
                return m_AndroidDebug;
            }
        }

        /// <summary>
        /// The Ready flags are set true by the On...ReadyToShow methods below, and nothing in this
        /// class sets them back to false.
        /// </summary>
        public string SettingsTileError { get; protected set; }
        public bool SettingsTileReady { get; protected set; }
        public string ParentsWebViewError { get; protected set; }
        public bool ParentsWebViewReady { get; protected set; }
        public string ParentsTileError { get; protected set; }
        public bool ParentsTileReady { get; protected set; }
        public bool ParentsWebViewSupported { get { return true; } }
        public string PromoWebViewError { get; protected set; }
        public bool PromoWebViewReady { get; protected set; }
        public string PromoTileError { get; protected set; }
        public bool PromoTileReady { get; protected set; }
        public bool PromoWebViewSupported { get { return true; } }

        //Preload pf content.
        public void PreLoadSettingsTile()
        {
            // Preloading does no native work: this method and the next three mark their content
            // ready at once through the matching callback. There is no preload for the parents
            // tile, so ParentsTileReady changes only when OnParentsTileReadyToShow is called.
            OnSettingsTileReadyToShow();
        }
        public void PreLoadParentsWebView()
        {
            OnParentsWebViewReadyToShow();
        }
        public void PreLoadPromoWebView()
        {
            OnPromoWebViewReadyToShow();
        }
        public void PreLoadPromoTile()
        {
            OnPromoTileReadyToShow();
        }

        public void OpenParentsWebView(string url, bool defer = false)
        {
            // At OS version 19 or above, the bridge opens the page with the parents callback names
            // and the flags true, true, true. Below that, the lazily created parents web view
            // object displays it.
            if(AndroidDeviceInfo.CallStatic<int>("getOSVersion") >= 19) {
                AndroidNativeBridge.Call("OpenWebView", url, "InvokeOnParentsWebViewWillAppear", "InvokeOnParentsWebViewDidDisappear", true, true, true);
            } else {
                AndroidParentsWebView.Call("display", url);
            }
        }

        public void OpenWebView(string url) 
        {
            // Passes the promo callback names. At 19 or above it goes through the bridge with the
            // flags true, false, true; below that, the promo web view object displays the page.
            if(AndroidDeviceInfo.CallStatic<int>("getOSVersion") >= 19) {
                AndroidNativeBridge.Call("OpenWebView", url, "InvokeOnPromoWebViewWillAppear", "InvokeOnPromoWebViewDidDisappear", true, false, true);
            } else {
                AndroidPromoWebView.Call("display", url);
            }
        }

        public void OpenNativeWebView(string url)
        {
            // Has no OS version check: it always goes through the bridge, with the general
            // callback names and the flags false, true, true.
            AndroidNativeBridge.Call("OpenWebView", url, "InvokeOnWebViewWillAppear", "InvokeOnWebViewDidDisappear", false, true, true);  
        }
        
        public void CloseWebView() 
        {
            DebugUtil.Log("CloseWebView NOT IMPLEMENTED FOR ANDROID");
        }

        public bool isParentalLockVisible {
            get {
                // Read straight from ParentalLock.visible, not from a flag kept in this class.
                return ParentalLock.visible; 
            }
        }
        
        public bool isSettingsTileVisible {get;set;}
        public bool isParentsTileVisible {get;set;}
        public bool isPromoTileVisible {get;set;}
        
        public void ShowSettingsTile () {
            // The flag is set before the Java call, so it reads true even if that call throws.
            isSettingsTileVisible = true;
            DebugUtil.Log("Native.ShowSettingsTile. ");
            AndroidSettingsTile.Call ("ShowSettingsTile");
        }
        
        public void ShowParentsTile (bool animated = true) {
            isParentsTileVisible = true;
            DebugUtil.Log("Native.ShowParentsTile. ");
            AndroidParentsTile.Call ("ShowParentsTile");
        }
        public void ShowPromoTile () {
            // Reads the image URL from the controller's service promo data. PromoData must be
            // non-null here, or the logging line throws.
            var promoService = Controller.Instance.Service.PromoData;
            isPromoTileVisible = true;
            DebugUtil.Log(
                        string.Format("Native.ShowPromoTile. PromoData: {0}", promoService.ImageUrl)
                );
            AndroidPromoTile.Call ("ShowPromoTile", promoService.ImageUrl);
        }

        public void HideSettingsTile () {
            DebugUtil.Log("Native.HideSettingsTile");
            // Here the flag is cleared after the Java call, whereas HideParentsTile and
            // HidePromoTile clear it first. A throwing call therefore leaves this flag true.
            AndroidSettingsTile.Call ("HideSettingsTile");
             isSettingsTileVisible = false;
        }

        public void HideParentsTile(bool animated = true) {
            DebugUtil.Log("Native.HideParentsTile");
            isParentsTileVisible = false;
            AndroidParentsTile.Call ("HideParentsTile");
        }

        public void HidePromoTile (bool animated = true) {
            isPromoTileVisible = false;
            DebugUtil.Log("Native.HidePromoTile");
            AndroidPromoTile.Call("HidePromoTile");
        }

        public void SetSettingsTileEnabled (bool enabled) {
            // The enable toggles go straight to the tile objects, creating them on first use if no
            // Show or Hide has run yet.
            AndroidSettingsTile.Call ("setEnabled", enabled);
        }
        
        public void SetParentsTileEnabled (bool enabled) {
            AndroidParentsTile.Call ("setEnabled", enabled);
        }

        public void SetPromoTileEnabled (bool enabled) {
            AndroidPromoTile.Call ("setEnabled", enabled);
        }

        public void SendDetailsToCrashLytics(string str) {}
        
        public void SetUseAnimatedAutorotation(bool useAnimatedAutorotation) {}

        /// <summary>
        /// Joins the major and minor numbers with the current culture's decimal separator so
        /// float.Parse accepts them: "5.6.3f1" becomes 5.6, "2019.4.1f1" 2019.4. Any parse failure
        /// is logged and gives -1.
        /// </summary>
        float UnityVersion() {
            float result;
            try {
                // Split plus Join with start 0 and count 2 keeps the first two version parts,
                // however many follow.
                result = float.Parse(string.Join(System.Globalization.NumberFormatInfo.CurrentInfo.NumberDecimalSeparator, Application.unityVersion.Split('.'), 0, 2));
            } catch(System.Exception ex) {
                DebugUtil.Log("Exception while parsing unity version: " + Application.unityVersion);
                DebugUtil.LogException(ex);
                result = -1;
            }
            return result;
        }

        public void ShowSettings(string settingsString) {}

        /// <summary>
        /// Each of these public callbacks logs and sets its Ready flag to true.
        /// </summary>
        public void OnParentsWebViewReadyToShow() {
            DebugUtil.Log("Native.OnParentsWebViewReadyToShow");
            ParentsWebViewReady = true;
        }
        public void OnPromoWebViewReadyToShow() {
            DebugUtil.Log("Native.OnPromoWebViewReadyToShow");
            PromoWebViewReady = true;
        }
        public void OnSettingsTileReadyToShow() {
            DebugUtil.Log("Native.OnSettingsTileReadyToShow");
            SettingsTileReady = true;
        }
        public void OnParentsTileReadyToShow() {
            DebugUtil.Log("Native.OnParentsTileReadyToShow");
            ParentsTileReady = true;
        }
        public void OnPromoTileReadyToShow() {            
            DebugUtil.Log("Native.OnPromoTileReadyToShow");
            PromoTileReady = true;
        }
    }
}
