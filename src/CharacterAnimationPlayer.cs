using System;
using UnityEngine;

/// <summary>
/// Plays a character's animations (JCharacterController.AnimationPlayer): picks the clip for the
/// character's state and movement, plays the transition clip between two clips when the character
/// has one, sets the clip's speed, and reports clip changes.
/// </summary>
/// <remarks>
/// Clips are named after what they show: the movement modifier when it is not Normal, then the
/// state, then "Moving" for a walk or crawl (for example "Normal", "NormalMoving", "WaterFalling",
/// "DanceNormal"); "Greeting" is the greeting. A transition clip is named from one clip to the
/// next ("ClimbingWallToSwingingUp"). A clip the character lacks plays nothing.
/// </remarks>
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
	/// Below this horizontal speed a walking or crawling character plays its standing clip.
	/// </summary>
	const float MOVING_SPEED = 0.1f;

	/// <summary>
	/// The ground and climbing friction of the character (10 per second): an acceleration of the
	/// blueprint divided by it is the speed its clip is made for.
	/// </summary>
	const float FRICTION = 10f;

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

	/// <summary>
	/// The character's clips, each named after what it shows.
	/// </summary>
	public AnimationClip[] Clips;

	CharacterState state;

	/// <summary>
	/// The clip of the current state, playing or waiting for its transition clip to end.
	/// </summary>
	string mainClip = "";
	string currentClip = "";
	bool inTransition;

	public override void Setup()
	{
		base.Setup();
		foreach (AnimationClip clip in Clips)
		{
			animation.AddClip(clip, clip.name);
		}
	}

	/// <summary>
	/// Whether the clip playing is a skip walk: a walk whose steps hop and land.
	/// </summary>
	public bool IsSkipWalk()
	{
		foreach (AnimationClip clip in Clips)
		{
			if (clip.name == currentClip)
			{
				return Array.Exists(clip.events, e => e.functionName == "OnSkipWalkLand");
			}
		}
		return false;
	}

	public void UpdateAnimationBasedOnState(CharacterState state, Vector2 velocity, bool greet, bool justStartedJumpInWater, MovementModifier movementModifier, float musicTime, bool switchStateWithoutAnimation)
	{
		this.state = state;
		// A teleporting character is hidden and keeps its clip.
		if (state == CharacterState.Teleporting)
		{
			return;
		}

		string next = ClipName(state, velocity, greet, movementModifier);
		if (next != mainClip || justStartedJumpInWater)
		{
			// A new swim stroke starts its clip again.
			string transition = mainClip + "To" + next;
			mainClip = next;
			inTransition = !switchStateWithoutAnimation && animation[transition] != null;
			Play(inTransition ? transition : next, movementModifier == MovementModifier.Dance, musicTime);
		}
		else if (inTransition && !animation.isPlaying)
		{
			inTransition = false;
			Play(mainClip, movementModifier == MovementModifier.Dance, musicTime);
		}
	}

	string ClipName(CharacterState state, Vector2 velocity, bool greet, MovementModifier movementModifier)
	{
		bool walks = state == CharacterState.Normal || state == CharacterState.Crouching;
		bool moving = walks && Mathf.Abs(velocity.x) > MOVING_SPEED;
		if (state == CharacterState.Normal && !moving && movementModifier == MovementModifier.Normal &&
			(greet || mainClip == "Greeting" && animation.isPlaying))
		{
			return "Greeting";
		}
		return (movementModifier != MovementModifier.Normal ? movementModifier.ToString() : "") + state + (moving ? "Moving" : "");
	}

	void Play(string clip, bool dance, float musicTime)
	{
		currentClip = clip;
		// A dance clip keeps time with the music.
		if (animation.Play(clip) && dance)
		{
			animation[clip].time = musicTime;
		}
		if (StartedPlayingNewClip != null)
		{
			StartedPlayingNewClip();
		}
		if (!inTransition && StartedPlayingMain != null)
		{
			StartedPlayingMain();
		}
	}

	/// <summary>
	/// Sets the clip speed from the velocity; a negative base speed plays it backwards.
	/// </summary>
	/// <remarks>
	/// A walk, crawl or climb plays at the speed it is made for when the character moves at the
	/// speed its acceleration reaches against friction; other clips play at the base speed.
	/// </remarks>
	public void UpdateAnimationSpeed(Vector2 velocity, JCharacterBlueprint blueprint, float baseSpeed)
	{
		float speed = baseSpeed;
		if (state == CharacterState.Normal && currentClip.EndsWith("Moving"))
		{
			speed *= Mathf.Abs(velocity.x) * FRICTION / blueprint.DefaultMovementSpeed;
		}
		else if (state == CharacterState.Crouching && currentClip.EndsWith("Moving"))
		{
			speed *= Mathf.Abs(velocity.x) * FRICTION / blueprint.DefaultCrouchingSpeed;
		}
		else if (state == CharacterState.ClimbingWall)
		{
			speed *= Mathf.Abs(velocity.y) * FRICTION / blueprint.DefaultClimbingWallSpeed;
		}
		else if (state == CharacterState.ClimbingCeiling)
		{
			speed *= Mathf.Abs(velocity.x) * FRICTION / blueprint.DefaultClimbingRoofSpeed;
		}
		else if (state == CharacterState.ClimbingObject)
		{
			speed *= Mathf.Abs(velocity.y) * FRICTION / blueprint.DefaultClimbingObjectSpeed;
		}
		AnimationState playing = animation[currentClip];
		if (playing != null)
		{
			playing.speed = speed;
		}
	}
}
