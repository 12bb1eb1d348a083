using UnityEngine;

/// <summary>
/// Plays animation sets on the Animation component under the master, one after the other, blending
/// over lerpDuration and going back to returnSet when a non-looping set ends (base of
/// DeleteMonsterAnimationPlayer and CharacterAnimationPlayer). A set ends when its last clip has
/// played; a set without clips ends at once.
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

	bool loop;
	int clipIndex;

	public override void Setup()
	{
		animation = master.GetComponentInChildren<Animation>(true);
	}

	public override void Tick()
	{
		if (currentSet == null || animation.isPlaying)
		{
			return;
		}
		if (clipIndex + 1 < currentSet.Clips.Length)
		{
			PlayClip(clipIndex + 1);
		}
		else if (loop)
		{
			PlayClip(0);
		}
		else if (returnSet != null)
		{
			QueNextSet(returnSet, true);
		}
	}

	/// <summary>
	/// Plays the set next, looping or once; the set already playing goes on.
	/// </summary>
	protected void QueNextSet(AnimationSet set, bool loop)
	{
		this.loop = loop;
		if (set == currentSet)
		{
			return;
		}
		currentSet = set;
		PlayClip(0);
	}

	/// <summary>
	/// Starts the current set again from its beginning, without a blend.
	/// </summary>
	public void ForceRestart()
	{
		clipIndex = 0;
		if (currentSet.Clips.Length > 0)
		{
			animation.Play(currentSet.Clips[0].name);
		}
	}

	void PlayClip(int index)
	{
		clipIndex = index;
		if (index < currentSet.Clips.Length)
		{
			animation.CrossFade(currentSet.Clips[index].name, lerpDuration);
		}
	}
}
