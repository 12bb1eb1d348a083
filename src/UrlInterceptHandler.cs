/// <summary>
/// Watches the web view's navigation for a link back into the app, which returns to where the web
/// view was opened from at once.
/// </summary>
public static class UrlInterceptHandler
{
	public static void HandleUrlIntercept(string url)
	{
		if (WebviewState.HasInterceptedUrl || !url.StartsWith(MelreDor.Controller.Instance.Native.UrlScheme + "://"))
		{
			return;
		}
		WebviewState.HasInterceptedUrl = true;
		RootBehaviour<Webviewer>.Instance.GoBack();
	}
}
