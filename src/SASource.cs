using System.Collections;
using UnityEngine;

/// <summary>
/// represent a single on scene sound,
/// used to cache scene sources instead of creating and destroying
/// for each sound play
/// </summary>
public class SASource : MonoBehaviour {
	public AudioSource Source;

	public Transform Trans;

	public bool PlayingLoop;

    /// <summary>
    /// the base volume of the loop sound, relative to scene settings
    /// </summary>
	public float LoopBaseVolume = 1f;

    /// <summary>
    /// the assigned identifier for the sound, used for mugltiple loop sets
    /// </summary>
	public int PlayID = -1;

    /// <summary>
    /// tells us if the sound has the fade in, fade out properties
    /// useful to set it to false if there are problems
    /// </summary>
	public bool UseFallOff = true;

	public float FirstLoopTime;
	public float LastLoopTime;

	public bool KeepPlaying;
	public bool DontOverride;

	public SALoop CurrentLoop;

	bool started;
	public SimplyAudio simplyAudio;

	public void Start()
	{
        // cache the scructures for faster runntime speed
		if (started) return;
		// The guard lets Start be called early without adding a second AudioSource.
		started = true;
		Source = gameObject.AddComponent<AudioSource>();
		Trans = transform;
	}

	void Update()
	{
        // fade properties of loop

		if (PlayingLoop)
		{
			float time = Time.time;

            if (UseFallOff)
            {
                // LastLoopTime must be refreshed while the loop should keep playing. With both
                // fades at .2, 0.1s after a refresh and 0.05s after the start gives (1 - 0.5) *
                // 0.25 = 0.125 of the base volume.
                float fallFactor = (1 - ((time - LastLoopTime) / CurrentLoop.LoopFallOff)) * Mathf.Clamp01((time - FirstLoopTime) / CurrentLoop.LoopFallIn);
                Source.volume = LoopBaseVolume * fallFactor;
            }

			// The volume is zeroed before the source goes back to the pool, so it starts silent
			// when reused.
			if (time - LastLoopTime > CurrentLoop.LoopFallOff)
			{
				Source.volume = 0;
				Source.Stop();
				simplyAudio.ReturnLoopSource(this);
			}
		}
	}

    /// <summary>
    /// start playing
    /// </summary>
	public void Play()
	{
		// Cancels any running fade or pending delayed play.
		StopAllCoroutines();
		// A loop starts silent and Update fades it in.
		if (PlayingLoop && UseFallOff)Source.volume = 0;
		Source.Play();
	}

    /// <summary>
    /// stop playing
    /// </summary>
	public void Stop()
	{
		StopAllCoroutines();
		// Mutes the sound without stopping the AudioSource.
		Source.volume = 0;
	}

    /// <summary>
    /// fadeout the sound over a given duration (usualy used to fade out ambiences between scenes)
    /// </summary>
    /// <param name="duration"></param>
	public void FadeOut(float duration)
	{
        // stop all ongoing coroutines and start a new one with the given duration
		StopAllCoroutines();
		// A zero duration skips the loop and sets the volume straight to 0.
		StartCoroutine(FadeOutCO(duration));
	}

    /// <summary>
    /// the coroutine finction that does the fading
    /// </summary>
	IEnumerator FadeOutCO(float duration)
	{
        // counter and origin
		float t = 0;
		float orgVolume = Source.volume;

        // update the volume
		while (t < duration)
		{
			t += Time.deltaTime;
            // negative range interpolation
			float p = 1 - t / duration;
            // flatten to 0
			Source.volume = p * orgVolume;

			yield return null;
		}
        // error compensation
		Source.volume = 0;
	}

    /// <summary>
    /// start the source playing after a given ammount of time
    /// </summary>
    /// <param name="delay"></param>
	internal void PlayDelayed(float delay)
	{
		// Coroutines are not stopped here. A running fade continues until Play, which then cancels
		// it and any other delayed plays.
		StartCoroutine(PlayDelayedCO(delay));
	}

    /// <summary>
    /// the iterator that delays the source for the given amount
    /// </summary>
	IEnumerator PlayDelayedCO(float delay)
	{
		yield return new WaitForSeconds(delay);
		Play();
	}

    /// <summary>
    /// check if source has stopped playing
    /// to help the cachce move forward
    /// </summary>
	internal bool IsDone()
	{
		if (Source.clip == null) return true;
		// A time of zero counts as done, covering sources that never started or were reset.
		return Source.time >= Source.clip.length || Source.time <= 0;
	}
}
