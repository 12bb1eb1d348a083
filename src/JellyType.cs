/// <summary>
/// Jelly types stored as a byte, with explicit values 0 to 15; None is zero.
/// </summary>
public enum JellyType : byte
{
	None = 0,
	Grass = 1,
	Red = 2,
	Yellow = 3,
	Magic = 4,
	Crumbling = 5,
	Sticky = 6,
	Water = 7,
	Brick = 8,
	Bouncy = 9,
	Transport = 10,
	Dance = 11,
	ConveyorUL = 12,
	ConveyorDR = 13,
	SuperBounce = 14,
	TransparentMagic = 15
}
