/// <summary>
/// Jelly behaviour ids valued 0 to 10; their numbering differs from JellyType's, where Magic is 4.
/// </summary>
public enum JellyBehaviour
{
	None = 0,
	Magic = 1,
	Crumbling = 2,
	Transport = 3,
	Water = 4,
	Sticky = 5,
	Bouncy = 6,
	Dance = 7,
	SuperBouncy = 8,
	ConveyorUL = 9,
	ConveyorDR = 10
}
