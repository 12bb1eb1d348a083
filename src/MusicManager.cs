using UnityEngine;

/// <summary>
/// The music of the current realm (a prefab per realm, loaded by Jellies): the realm's music and
/// the dance music play together, the dance music heard while a character dances; it fades out
/// on leaving, pauses with the app, and tells the time since the last beat of the dance music. It
/// plays only while the music_enabled setting is on.
/// </summary>
public class MusicManager : MasterBehaviour
{
	public AudioClip Music;
	public AudioClip DanceMusic;
	public float Volume = 0.3f;

	/// <summary>
	/// How fast the dance music takes over and gives back, per second.
	/// </summary>
	public float DanceFadeSpeed = 2f;

	AudioSource musicSource;
	AudioSource danceSource;
	float lastBeatTime;
	bool danceRequested;
	float danceWeight;
	float fadeOutStart = -1f;
	float fadeOutDuration;

	public override void Init()
	{
		musicSource = PlayLooped(Music);
		danceSource = PlayLooped(DanceMusic);
		MusicBeats beats = gameObject.AddComponent<MusicBeats>();
		beats.SetAudioSource(danceSource);
		beats.OnBeat += beat => lastBeatTime = (float)AudioSettings.dspTime;
	}

	AudioSource PlayLooped(AudioClip clip)
	{
		AudioSource source = gameObject.AddComponent<AudioSource>();
		source.clip = clip;
		source.loop = true;
		if (MusicEnabled())
		{
			source.Play();
		}
		return source;
	}

	/// <summary>
	/// The music_enabled setting, on when never set, read again on each resume as WorldSelect does.
	/// </summary>
	static bool MusicEnabled()
	{
		return PlayerPrefs.GetInt("music_enabled", 1) != 0;
	}

	/// <summary>
	/// After every character has said whether it dances this frame.
	/// </summary>
	public override void LateTick()
	{
		danceWeight = Mathf.Lerp(danceWeight, danceRequested ? 1f : 0f, Time.deltaTime * DanceFadeSpeed);
		danceRequested = false;
		float fade = 1f;
		if (fadeOutStart >= 0f)
		{
			fade = fadeOutDuration > 0f ? 1f - Mathf.Clamp01((Time.time - fadeOutStart) / fadeOutDuration) : 0f;
		}
		musicSource.volume = Volume * (1f - danceWeight) * fade;
		danceSource.volume = Volume * danceWeight * fade;
	}

	public void StartFadeOut(float duration)
	{
		fadeOutStart = Time.time;
		fadeOutDuration = duration;
	}

	public void OnPause(bool paused)
	{
		if (paused)
		{
			musicSource.Pause();
			danceSource.Pause();
		}
		else if (MusicEnabled())
		{
			musicSource.UnPause();
			danceSource.UnPause();
			// Music switched on while the app was away was never started.
			if (!musicSource.isPlaying)
			{
				musicSource.Play();
				danceSource.Play();
			}
		}
	}

	/// <summary>
	/// Asks for the dance music this frame; JCharacterController calls it every frame a character
	/// dances.
	/// </summary>
	public void ShouldPlayDanceMusic()
	{
		danceRequested = true;
	}

	public float TimeSinceLastBeat()
	{
		return (float)AudioSettings.dspTime - lastBeatTime;
	}
}
