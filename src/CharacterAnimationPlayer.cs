using System;
using UnityEngine;

/// <summary>
/// Plays a character's animations (JCharacterController.AnimationPlayer): picks and blends the clip
/// for the character's state and movement, sets its speed, and reports clip changes.
/// </summary>
[Serializable]
public class CharacterAnimationPlayer : AnimationPlayer
{
	/// <summary>
	/// How the ground or water changes the movement clips.
	/// </summary>
	public enum MovementModifier
	{
		Normal,
		Stuck,
		Dance,
		Water
	}

	/// <summary>
	/// Called whenever a new clip starts.
	/// </summary>
	[NonSerialized]
	public Action StartedPlayingNewClip;

	/// <summary>
	/// Called when the main clip of a transition starts (the swing up); callers clear it.
	/// </summary>
	[NonSerialized]
	public Action StartedPlayingMain;

	public bool IsSkipWalk()
	{
		throw new System.NotImplementedException();
	}

	public void UpdateAnimationBasedOnState(CharacterState state, Vector2 velocity, bool greet, bool justStartedJumpInWater, MovementModifier movementModifier, float musicTime, bool switchStateWithoutAnimation)
	{
		throw new System.NotImplementedException();
	}

	/// <summary>
	/// Sets the clip speed from the velocity; a negative base speed plays it backwards.
	/// </summary>
	public void UpdateAnimationSpeed(Vector2 velocity, JCharacterBlueprint blueprint, float baseSpeed)
	{
		throw new System.NotImplementedException();
	}
}
