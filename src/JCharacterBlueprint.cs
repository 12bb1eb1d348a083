using UnityEngine;

/// <summary>
/// The tuning of one character, set in the inspector on its prefab (JCharacterController.Blueprint):
/// name, draw order, ability, jump timing and forces, and its accelerations when walking,
/// dancing, crouching and climbing.
/// </summary>
public class JCharacterBlueprint : ScriptableObject
{
	public string Name;
	public int Sort;
	public CharacterAbility Ability;
	public float JumpDelay;
	public float JumpFromClimbableTopMultiplier;
	public Vector2 JumpForce;
	public Vector2 JumpForceInWater;
	public float DefaultMovementSpeed;
	public float SkipLandMovementSpeed;
	public float DefaultDanceSpeed;
	public float SkipLandDanceSpeed;
	public float DefaultCrouchingSpeed;
	public float DefaultClimbingRoofSpeed;
	public float DefaultClimbingWallSpeed;
	public float DefaultClimbingObjectSpeed;
}
