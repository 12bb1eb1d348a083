/// <summary>
/// Combinable flags for contact at the foot, head, foot side and head side.
/// </summary>
[System.Flags]
public enum CollisionState
{
	Foot		= 1,
	Head		= 1 << 1,
	FootSide	= 1 << 2,
	HeadSide	= 1 << 3
}
