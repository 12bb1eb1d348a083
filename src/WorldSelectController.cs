/*
 * Moves the world-select scene between a start screen and a world grid, and hands off to other
 * scenes. Setup subscribes to hardware buttons. LateSetup either jumps straight to the grid when
 * WorldSelect.FromWorld is set, or shows the start screen and delays the GUI and touch input until
 * the fade-in ends. Each Goto method returns early while inTransitions is set and otherwise runs a
 * coroutine; the grid and start-screen coroutines clear the flag when done, but a scene change
 * leaves it set.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

[System.Serializable]
public class WorldSelectController : SubComponent
{
	public Transform StartScreenTransform;
	public Transform WorldGridTransform;
	public WorldGrid WorldGrid;
	public StartScreen StartScreen;

	/// <summary>
	/// Set before each Goto coroutine starts; it blocks further Goto calls and the Back button
	/// until it is cleared.
	/// </summary>
	bool inTransitions;
	/// <summary>
	/// Starts true because the scene opens on the start screen, unless LateSetup jumps straight to
	/// the grid.
	/// </summary>
	bool inStartScreen = true;



	public WorldSelectController()
	{
	}



	public override void Init()
	{
	}


	public override void Setup()
	{
        MelreDor.Facade.OnApplicationStart();
		SingleMasterBehaviour<HardwareButtons>.Instance.OnHardwareButtonClick += OnHardwareButtonClicked;
    }


	public void OnResume()
	{
        if (inStartScreen)
            MelreDor.Facade.ShowGUI(false, false);
    }


	public override void LateSetup()
	{
		// The returned fade-in delay times both the GUI reveal and the reactivation of touch input
		// below.
		float fadeInDelay = FadeQuad.Instance.FadeInWhite(true);

		if (WorldSelect.FromWorld)
			FastGotoWorldSelect();

		else {
			RootBehaviour<WorldSelect>.Instance.touchInputSystem.Deactivate();
			master.StartCoroutine(ShowGrowthTools(fadeInDelay));
			master.StartCoroutine(ActivateControls(fadeInDelay));
			StartScreen.Show();
		}
	}


	IEnumerator ActivateControls(float delay)
	{
		yield return new WaitForSeconds(delay);
		RootBehaviour<WorldSelect>.Instance.touchInputSystem.Reactivate();
    }


    IEnumerator ShowGrowthTools(float delay)
    {
		inTransitions = true;
		yield return new WaitForSeconds(delay);
        MelreDor.Facade.ShowGUI(false, false);
		inTransitions = false;
	}


	void FastGotoWorldSelect()
	{
		SingleMasterBehaviour<PlayButton>.Instance.Hide();
		StartScreen.Hide();
		WorldGrid.Activate();
		SingleMasterBehaviour<WorldSelectCamera>.Instance.FastMoveToTarget(WorldGridTransform);
		inTransitions = false;
		inStartScreen = false;
	}


	public void GotoWorldSelect()
	{
		if (inTransitions) return;
		inTransitions = true;
		master.StartCoroutine(_GotoWorldSelect());
	}


	IEnumerator _GotoWorldSelect()
	{
        SingleMasterBehaviour<PlayButton>.Instance.Hide();
		StartScreen.Hide();
        MelreDor.Facade.HideGUI(false);
        
        // Short fixed pause after hiding the start screen and GUI, before the camera starts
        // moving.
        yield return new WaitForSeconds(0.12f);

	    // MoveToTarget's return value is waited on in seconds, so the grid is activated only after
	    // that time passes.
	    yield return new WaitForSeconds(SingleMasterBehaviour<WorldSelectCamera>.Instance.MoveToTarget(WorldGridTransform));
		WorldGrid.Activate();
		inTransitions = false;
		inStartScreen = false;
	}


	public bool IsInTransition()
	{
		return inTransitions;
	}


	public void GotoStartScreen()
	{
		if (inTransitions) return;
		inTransitions = true;
		master.StartCoroutine(_GotoStartScreen());
	}


	IEnumerator _GotoStartScreen()
	{
		WorldGrid.Deactivate();

        yield return new WaitForSeconds(SingleMasterBehaviour<WorldSelectCamera>.Instance.MoveToTarget(StartScreenTransform));
		SingleMasterBehaviour<PlayButton>.Instance.Show();
        StartScreen.Show();
		inTransitions = false;
		inStartScreen = true;
        MelreDor.Facade.ShowGUI(false, false);
    }


	public void GotoGame(float fadeTime)
	{
		GotoScene("Loading", fadeTime);
	}


	public void GotoScene(string scene, float fadeTime)
	{
		if (inTransitions) return;
		MelreDor.Facade.HideGUI(false);

		inTransitions = true;
		master.StartCoroutine(_GotoScene(scene, fadeTime));
	}


	IEnumerator _GotoScene(string scene, float fadeTime)
	{
        // Waits at least the fade-out duration; for example, a fadeTime of 0.2 with a 0.5 s fade
        // gives 0.5.
        fadeTime = Mathf.Max(fadeTime, FadeQuad.Instance.FadeOutDuration);
        RootBehaviour<WorldSelect>.Instance.touchInputSystem.Deactivate();
        WorldGrid.Deactivate();

		RootBehaviour<WorldSelect>.Instance.StartMusicFadeOut(fadeTime);
		FadeQuad.Instance.FadeOutLoading(false);
		
		yield return new WaitForSeconds(fadeTime);

		System.GC.Collect();
        SceneManager.LoadScene(scene);
		MelreDor.Facade.HideGUI(false);
    }


    public void OnHardwareButtonClicked(HardwareButtons.HardwareButton button)
    {
		// Back is ignored while the parental lock is visible or a transition runs; otherwise it
		// quits from the start screen or returns there from the grid.
		if (ParentalLock.visible) return;
		if (button == HardwareButtons.HardwareButton.Back) {
			if (inTransitions) return;
			if (inStartScreen)
				Application.Quit();
			else
				GotoStartScreen();
		}
	}
}
