using System;

using UnityEngine;

/// <summary>
/// helper class for testing sounds in editor.
/// </summary>
[ExecuteInEditMode]
public class SAEditorTestEffect : MonoBehaviour {

    /// <summary>
    /// mark the source as do not save and kill it when done
    /// it marks itself as so through the check kill me function
    /// </summary>
	void Start()
	{
		// The preview object is temporary and is kept out of saved scenes, builds and the
		// hierarchy.
		gameObject.hideFlags = HideFlags.DontSaveInEditor	// only temporary , doesnt exist in final scene
						     | HideFlags.DontSaveInBuild	// or built scenes
							 | HideFlags.DontUnloadUnusedAsset
							 | HideFlags.NotEditable
							 | HideFlags.HideInHierarchy;	// dont put in hierarchy so it doesnt mess it up...
	}

	void LateUpdate()
	{
		// CheckKillMe runs from every callback because edit mode does not call Update every frame.
		CheckKillMe();
	}

	void FixedUpdate()
	{
		CheckKillMe();
	}

	void Update()
	{
		CheckKillMe();
	}

	void OnGUI()
	{
		CheckKillMe();
	}

	void OnValidate()
	{
		CheckKillMe();
	}

	float duration;

	DateTime startTime;

	AudioSource src;

	public void CheckKillMe()
	{
		// A looping preview is never removed by the timer.
		if (!src.loop)
		{
			// Wall-clock time, so the check does not depend on game time advancing.
			if ((DateTime.Now - startTime).TotalMilliseconds > duration)
			{
				KillMe();
			}
		}
	}

	public void PlayEffect(SABase effect, bool loop)
	{
		src = gameObject.AddComponent<AudioSource>();
		SimplyAudio.ConfigSource(src, effect, loop, 1f, -1f);

		src.Play();

		duration = src.clip.length * 1000; // seconds to ms;
		startTime = DateTime.Now;

        // in some cases the gui is hidden when the gameobject is selected so a timer is set in this class to delete it
        Invoke("CheckKillMe", src.clip.length + 0.1f); 
	}

	public void KillMe()
	{
		DestroyImmediate(gameObject);
	}
}
