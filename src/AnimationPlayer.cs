using UnityEngine;

/// <summary>
/// Plays animation sets on the master's Animation component, one after the other, blending over
/// lerpDuration and going back to returnSet when a non-looping set ends (base of
/// DeleteMonsterAnimationPlayer and CharacterAnimationPlayer).
/// </summary>
[System.Serializable]
public class AnimationPlayer : SubComponent
{
	/// <summary>
	/// The blend time, in seconds, into the next set.
	/// </summary>
	protected float lerpDuration;

	/// <summary>
	/// The sets this player plays; their clips are added to the Animation component at Setup.
	/// </summary>
	public IAnimationSet AnimationSet;

	/// <summary>
	/// A field, as the sets take it by ref to add their clips.
	/// </summary>
	protected Animation animation;

	protected AnimationSet returnSet;
	protected AnimationSet currentSet;

	public override void Setup()
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Plays the set next, looping or once.
	/// </summary>
	protected void QueNextSet(AnimationSet set, bool loop)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Starts the current set again from its beginning.
	/// </summary>
	public void ForceRestart()
	{
		throw new System.NotImplementedException();
	}
}
