using UnityEngine;

/// <summary>
/// the ScriptableObject type reperesenting a simple effect, or sound playback
/// </summary>
public class SAEffect : SABase {

    /// <summary>
    /// time in seconds before the sound starts playing
    /// </summary>
	public float Delay;

	/// <summary>
	/// Delay and DontOverride extend the clip, pitch, volume and 3D settings from SABase.
	/// </summary>
	public bool DontOverride;
}
