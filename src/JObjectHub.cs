using UnityEngine;

/// <summary>
/// The object blueprints of the game scene (Jellies.JObjects): the blueprint of each object type,
/// the objects every inventory starts with, and the shared tap-create and prepare-delete
/// animations.
/// </summary>
[System.Serializable]
public class JObjectHub : SubComponent
{
	/// <summary>
	/// The objects put into every inventory (Jellies.Setup).
	/// </summary>
	public JObjectBlueprint[] PrepopulatedObjects;

	/// <summary>
	/// The blueprint of every object type.
	/// </summary>
	public JObjectBlueprint[] Blueprints;

	public AnimationCurve PrepareDeleteCurve;
	public float PrepareDeleteLenght;
	public AnimationCurve TapCreateCurve;
	public float TapCreateLength;

	public JObjectBlueprint BlueprintForType(JObjectType type)
	{
		foreach (JObjectBlueprint blueprint in Blueprints)
		{
			if (blueprint.Type == type)
			{
				return blueprint;
			}
		}
		return null;
	}
}
