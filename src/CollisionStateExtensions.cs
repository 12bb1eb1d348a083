/// <summary>
/// Reads and sets the contact flags of a character (JCharacterController.collisionState).
/// </summary>
public static class CollisionStateExtensions
{
	public static CollisionState SetFlag(this CollisionState state, CollisionState flag, bool on)
	{
		return on ? state | flag : state & ~flag;
	}

	public static bool IsGrounded(this CollisionState state)
	{
		return (state & CollisionState.Foot) != 0;
	}

	public static bool IsHittingHead(this CollisionState state)
	{
		return (state & CollisionState.Head) != 0;
	}

	public static bool IsHittingFootSide(this CollisionState state)
	{
		return (state & CollisionState.FootSide) != 0;
	}

	public static bool IsHittingHeadSide(this CollisionState state)
	{
		return (state & CollisionState.HeadSide) != 0;
	}

	/// <summary>
	/// Whether the whole front side is blocked.
	/// </summary>
	public static bool IsHittingFullSide(this CollisionState state)
	{
		return state.IsHittingHeadSide() && state.IsHittingFootSide();
	}
}
