/// <summary>
/// The start screen's button to the photo tutorial: it opens the tutorial's page in the web view,
/// which comes back to the start screen.
/// </summary>
public class PhotoTutorialButton : BaseButton
{
	public string Url;

	public override void PerformAction()
	{
		WebviewState.UrlToLoad = Url;
		WebviewState.OpenedLocation = WebviewOpenedLocation.StartScreen;
		WebviewState.HasInterceptedUrl = false;
		WorldSelect.Instance.Controller.GotoScene("Webview", 0f);
	}
}
