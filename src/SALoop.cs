using System;

using UnityEngine;

/// <summary>
/// the ScriptableObject type reperesenting a looping sound
/// </summary>
public class SALoop : SABase
{
	/// <summary>
	/// when stopping, how fast to fade out
	/// </summary>
	[Range(.001f, 10f)]
	public float LoopFallOff = .2f;

	/// <summary>
	/// when starting to play, how fast to fade in
	/// </summary>
	[Range(.001f, 10f)]
	public float LoopFallIn = .2f;
}
