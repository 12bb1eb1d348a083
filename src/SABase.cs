/*
 * Holds shared playback settings for sound assets and gives out clips at random without repeating
 * one until the pool runs dry. Awake copies Clips into UnusedClips; GetRandomClip draws and
 * removes from that pool and refills it from Clips once it is empty.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using Random = UnityEngine.Random;

/// <summary>
/// base class for SAEffect and SALoop
/// </summary>
public class SABase : ScriptableObject
{
	[Range(1f, 255f)]
	public int Priority = 128;

	public AudioClip[] Clips;
	List<AudioClip> UnusedClips;

	[Range(-10f, 10f)]
	public float PitchOffset;
	[MinMaxRange(0f, 10f)]
	public Vector2 PitchRange = new Vector2(1f, 1f);
	public bool RandomPitch;

	public bool RandomVolume;
	[Range(0f, 1f)]
	public float BaseVolume = 1f;

	[MinMaxRange(0f, 50f)]
	public Vector2 VolumeRange;

	[Range(0f, 5f)]
	public float DopplerLevel = 1f;
	[MinMaxRange(0f, 1000f)]
	public Vector2 Distance = new Vector2(1, 500);
	[Range(0f, 1f)]
	public float PanLevel = 1f;
	[Range(-1f, 1f)]
	public float Pan;

	public AudioRolloffMode VolumeRooloffMode;

	[Range(0f, 360f)]
	public float Spread;

	void Awake()
	{
		if (Clips != null)
		{
			UnusedClips = new List<AudioClip>(Clips);
		}
	}

	internal AudioClip GetRandomClip()
	{
		// With zero or one clip the pool is bypassed, so UnusedClips is neither read nor changed.
		if (Clips.Length == 0)
		{
			return null;
		}
		if (Clips.Length == 1)
		{
			return Clips[0];
		}
		if (UnusedClips.Count == 0)
		{
			UnusedClips = new List<AudioClip>(Clips);
		}

		AudioClip clip = UnusedClips[Random.Range(0, UnusedClips.Count)];
		UnusedClips.Remove(clip);
		return clip;
	}
}
