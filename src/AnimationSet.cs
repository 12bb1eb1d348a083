using UnityEngine;

/// <summary>
/// The clips of one animation state, filled in the inspector (DeleteMonsterAnimationSet holds
/// four); they are added to an Animation component under their names before the state is played,
/// and the state plays them one after the other.
/// </summary>
[System.Serializable]
public class AnimationSet
{
	public AnimationClip[] Clips;

	public void AddClips(ref Animation animation)
	{
		foreach (AnimationClip clip in Clips)
		{
			animation.AddClip(clip, clip.name);
		}
	}
}
