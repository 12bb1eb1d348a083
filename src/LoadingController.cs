using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

public class LoadingController : MonoBehaviour {

	public LoadingAnimation loadingAnimation;
	
	void Start () {
		StartCoroutine (Load ());
		// Collecting before the scene load starts keeps leftover garbage from the previous scene
		// out of the loading pause.
		System.GC.Collect ();
		FadeQuad.Instance.FadeInLoading(true);
	}

	IEnumerator Load() {

		AsyncOperation async = SceneManager.LoadSceneAsync("Game");
		async.allowSceneActivation = false;

		// With activation held back, progress stops at 0.9 until activation is allowed.
		while (async.progress < 0.9f) {
			yield return null;
		}
		// Activation waits for the spinning object to be out of view so the scene switch is not
		// seen mid-spin.
		while (!(loadingAnimation.IsHidden ())) {
			//This is just to keep looping until the hide logic is ready
			yield return null;
		}
		async.allowSceneActivation = true;
	}

}
