/*
 * Opens a native web view at the stored URL and waits for it to close. Navigation events are
 * handed to UrlInterceptHandler while the view is open. On close, both handlers are removed and,
 * unless a URL was intercepted, the user is sent back to where the view was opened from: the world
 * select scene, or the game in camera state.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using MelreDor;

public class Webviewer : RootBehaviour<Webviewer>
{
	public TouchInputSystem touchInputSystem;
	public LoadingAnimation loadingAnimation;
	public SimplyAudio simplyAudio;

	public static SimplyAudio Audio { get { return Instance.simplyAudio; } }

	public override void Init()
	{
		this.InitSubComponent(ref this.touchInputSystem);
		this.InitSubComponent(ref this.simplyAudio);
	}
	
	public override void Setup()
	{
		Facade.OpenNativeWebView(WebviewState.UrlToLoad);
		Facade.OnWebNavigation += UrlInterceptHandler.HandleUrlIntercept;
		Facade.OnWebViewDidDisappear += WebviewClosed;
	}

	private void WebviewClosed()
	{
		Facade.OnWebNavigation -= UrlInterceptHandler.HandleUrlIntercept;
		Facade.OnWebViewDidDisappear -= WebviewClosed;
		// When a URL was intercepted, the return is left to whatever handled it.
		if (!WebviewState.HasInterceptedUrl)
		{
			GoBack();
		}
		FadeQuad.Instance.FadeInLoading(true);
	}

	public void GoBack()
	{
		System.GC.Collect();
		// Both world select cases load the same scene and differ only in FromWorld. Any unlisted
		// location does nothing.
		switch (WebviewState.OpenedLocation)
		{
		case WebviewOpenedLocation.StartScreen:
			WorldSelect.FromWorld = false;
			SceneManager.LoadScene("WorldSelect");
			break;
		case WebviewOpenedLocation.WorldSelect:
			WorldSelect.FromWorld = true;
			SceneManager.LoadScene("WorldSelect");
			break;
		case WebviewOpenedLocation.CameraMode:
			GameState.PrepareLoadWorldInCameraState(WebviewState.StartedFromWorldId);
			GotoGame();
			break;
		}
	}

	public void GotoGame()
	{
		StartCoroutine(_GotoGame());
	}
	
	public IEnumerator _GotoGame()
	{
		System.GC.Collect();
		
		AsyncOperation async = UnityEngine.SceneManagement.SceneManager.LoadSceneAsync("Game");
		// Unity reports progress up to 0.9 while activation is held, so the first loop waits for
		// loading and the second waits for the loading animation to hide before the switch.
		async.allowSceneActivation = false;

		while (async.progress < 0.9f)
		{
			yield return null;
		}
		
		while (!loadingAnimation.IsHidden())
		{
			yield return null;
		}
		
		async.allowSceneActivation = true;
	}
}
