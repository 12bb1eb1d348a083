/*
 * Plays a monster's animations from a DeleteMonsterAnimationSet asset: Setup gives the asset to
 * the base player, registers its clips and starts idling, and each other method queues one set.
 */
using UnityEngine;
using System;

[Serializable]
public class DeleteMonsterAnimationPlayer: AnimationPlayer {

	public DeleteMonsterAnimationSet DeleteMonsterAnimationSet;

	public DeleteMonsterAnimationPlayer ()
	{
	}

	public override void Setup()
	{
		lerpDuration = 0.25f;
		AnimationSet = DeleteMonsterAnimationSet;
		base.Setup();
		AnimationSet.AddClips(ref animation);
		returnSet = DeleteMonsterAnimationSet.GuiIdle;
		GuiIdle();
	}

	public void GuiIdle()
	{
		QueNextSet(DeleteMonsterAnimationSet.GuiIdle, true);
		lerpDuration = 0.25f;
	}

	public void GuiActive()
	{
		QueNextSet(DeleteMonsterAnimationSet.GuiActive, false);
		lerpDuration = 0.25f;
	}

	public void Fly()
	{
		QueNextSet(DeleteMonsterAnimationSet.Fly, false);
		// Fly and Bite set lerpDuration to 0.05, a fifth of the 0.25 that the two GUI sets use.
		lerpDuration = 0.05f;
	}

	public void Bite()
	{
		QueNextSet(DeleteMonsterAnimationSet.Bite, false);
		lerpDuration = 0.05f;
	}

	public bool IsBite()
	{
		return currentSet == DeleteMonsterAnimationSet.Bite;
	}
}
