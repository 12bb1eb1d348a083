using UnityEngine;

/// <summary>
/// The data asset of one kind of placeable object (JObjectHub): its view prefab, name, size in
/// cells, inventory tab, how it collides, and how each of its sides acts on characters like a
/// jelly.
/// </summary>
public class JObjectBlueprint : Blueprint
{
	/// <summary>
	/// Which collision layer the object's collider goes on (JObject); None leaves the choice to
	/// the side behaviours.
	/// </summary>
	public enum CollisionBehaviour
	{
		None,
		Blocking,
		Collectible,
		Climbable
	}

	/// <summary>
	/// The side behaviours are jelly behaviours (JCharacterController compares them with
	/// JellyBehaviour.None); JObject calls that value Passable.
	/// </summary>
	public static class JellyBehaviour
	{
		public const global::JellyBehaviour Passable = global::JellyBehaviour.None;
	}

	public JObjectView Prefab;
	public string Name;
	public JObjectType Type;
	public InventoryCategory InventoryCategory;

	/// <summary>
	/// The size in grid cells.
	/// </summary>
	public Vector2 Size;

	/// <summary>
	/// Drawn behind the jellies rather than in front.
	/// </summary>
	public bool BackgroundObject;

	public CollisionBehaviour ColliderBehaviour;
	public global::JellyBehaviour TopBehaviour;
	public global::JellyBehaviour BottomBehaviour;
	public global::JellyBehaviour LeftBehaviour;
	public global::JellyBehaviour RightBehaviour;
}
