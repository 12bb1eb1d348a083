using UnityEngine;

/// <summary>
/// The clips of one animation state, filled in the inspector (DeleteMonsterAnimationSet holds
/// four); they are added to an Animation component before the state is played.
/// </summary>
[System.Serializable]
public class AnimationSet
{
	public void AddClips(ref Animation animation)
	{
		throw new System.NotImplementedException();
	}
}
