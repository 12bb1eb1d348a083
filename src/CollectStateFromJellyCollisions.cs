using UnityEngine;

/// <summary>
/// Reads the pass-through jellies around a character (JCharacterController): whether it is in
/// water, and whether it touches a magic jelly and where.
/// </summary>
public class CollectStateFromJellyCollisions : CollisionSystem.IColliderVisitor
{
	/// <summary>
	/// Whether a water jelly holds the middle of the character's bounds: the character is in
	/// water once it is half under.
	/// </summary>
	public bool IsInWater;
	public bool IsTouchingMagic;
	public Vector2 MagicJellyPosition;

	Rect bounds;

	/// <summary>
	/// Starts from the magic contact the character already has this frame.
	/// </summary>
	public void Reset(Rect bounds, bool touchingMagic, Vector2 magicJellyPosition)
	{
		this.bounds = bounds;
		IsInWater = false;
		IsTouchingMagic = touchingMagic;
		MagicJellyPosition = magicJellyPosition;
	}

	public void Visit(ICollider collider)
	{
		var jellyController = collider.Owner as JellyController;
		if (jellyController == null)
		{
			return;
		}
		var behaviour = Jelly.GetFirstBehaviour(jellyController.Jelly.CompoundType);
		if (behaviour == JellyBehaviour.Water && collider.Bounds.Contains(bounds.center))
		{
			IsInWater = true;
		}
		else if (behaviour == JellyBehaviour.Magic)
		{
			IsTouchingMagic = true;
			MagicJellyPosition = jellyController.Position;
		}
		Jellies.ObjectPool.ReleaseJellyController(jellyController);
	}
}
