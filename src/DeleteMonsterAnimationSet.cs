/*
 * Holds the monster's four animation sets and registers the clips of each on one Animation, passed
 * by reference.
 */
using UnityEngine;

public class DeleteMonsterAnimationSet : ScriptableObject, IAnimationSet {
	public AnimationSet GuiIdle;
	public AnimationSet GuiActive;
	public AnimationSet Fly;
	public AnimationSet Bite;

	public void AddClips(ref Animation animation)
	{
		GuiIdle.AddClips(ref animation);
		GuiActive.AddClips(ref animation);
		Fly.AddClips(ref animation);
		Bite.AddClips(ref animation);
	}
}
