/// <summary>
/// What the web view scene is to show, and where it goes back to.
/// </summary>
public static class WebviewState
{
	public static string UrlToLoad;
	public static bool HasInterceptedUrl;
	public static WebviewOpenedLocation OpenedLocation;
	public static long StartedFromWorldId;
}
