/// <summary>
/// Two zoom levels: Close is zero and Medium is one.
/// </summary>
public enum ZoomLevelType
{
	Close,
	Medium
}
