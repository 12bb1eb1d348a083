using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Plays sound effects and loops on a pool of SASources kept under its master.
/// </summary>
[System.Serializable]
public class SimplyAudio : SubComponent
{
	readonly List<SASource> sources = new List<SASource>();
	int lastPlayId;

	/// <summary>
	/// Plays the effect on a free source and gives it back, or null when the effect has no clip. A
	/// negative pitch leaves the pitch to the effect.
	/// </summary>
	public SASource PlayEffect(SAEffect effect, float volume = 1f, float pitch = -1f)
	{
		SASource source = FreeSource();
		ConfigSource(source.Source, effect, false, volume, pitch);
		if (source.Source.clip == null)
		{
			return null;
		}
		source.PlayID = ++lastPlayId;
		if (effect.Delay > 0f)
		{
			source.PlayDelayed(effect.Delay);
		}
		else
		{
			source.Play();
		}
		return source;
	}

	/// <summary>
	/// Keeps a loop going: called again with the source it gave, it keeps that source playing;
	/// once the calls stop, the source fades out and comes back to the pool.
	/// </summary>
	public SASource PlayLoop(SALoop loop, SASource current)
	{
		if (current != null && current.PlayingLoop && current.CurrentLoop == loop)
		{
			current.LastLoopTime = Time.time;
			return current;
		}
		SASource source = FreeSource();
		ConfigSource(source.Source, loop, true, 1f, -1f);
		if (source.Source.clip == null)
		{
			return null;
		}
		source.PlayingLoop = true;
		source.CurrentLoop = loop;
		source.LoopBaseVolume = source.Source.volume;
		source.FirstLoopTime = source.LastLoopTime = Time.time;
		source.PlayID = ++lastPlayId;
		source.Play();
		return source;
	}

	public void ReturnLoopSource(SASource source)
	{
		source.PlayingLoop = false;
		source.CurrentLoop = null;
	}

	public void StopEffectByPlayId(int playId)
	{
		SASource source = SourceForPlayId(playId);
		if (source != null)
		{
			source.Stop();
		}
	}

	/// <summary>
	/// How long the effect has played, or -1 when it is not playing.
	/// </summary>
	public float TimeForEffect(int playId)
	{
		SASource source = SourceForPlayId(playId);
		return source != null ? source.Source.time : -1f;
	}

	public bool IsEffectPlaying(int playId)
	{
		return SourceForPlayId(playId) != null;
	}

	SASource SourceForPlayId(int playId)
	{
		foreach (SASource source in sources)
		{
			if (source.PlayID == playId && source.Source.isPlaying)
			{
				return source;
			}
		}
		return null;
	}

	SASource FreeSource()
	{
		foreach (SASource source in sources)
		{
			if (!source.PlayingLoop && source.IsDone())
			{
				return source;
			}
		}
		GameObject go = new GameObject("SASource");
		go.transform.parent = master.transform;
		SASource created = go.AddComponent<SASource>();
		created.simplyAudio = this;
		created.Start();
		sources.Add(created);
		return created;
	}

	/// <summary>
	/// Sets the source up for the sound: one of its clips, its volume scaled by volume, and the
	/// given pitch, or the sound's own (a random one within its range when it asks for that).
	/// </summary>
	public static void ConfigSource(AudioSource source, SABase sound, bool loop, float volume, float pitch)
	{
		source.clip = sound.GetRandomClip();
		source.loop = loop;
		source.volume = sound.BaseVolume * volume;
		if (pitch < 0f)
		{
			pitch = sound.RandomPitch ? Random.Range(sound.PitchRange.x, sound.PitchRange.y) : 1f;
		}
		source.pitch = pitch;
	}
}
