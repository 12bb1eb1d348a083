/// <summary>
/// Four delete-item states with implicit values zero to three.
/// </summary>
public enum DeleteItemState
{
	Normal,
	Move,
	MoveDelete,
	Warp
}
