/// <summary>
/// Five device performance tiers, ordered from lowest (0) to highest (4).
/// </summary>
public enum DevicePerformance
{
	LowEnd,
	SemiLowEnd,
	Normal,
	SemiHighEnd,
	HighEnd
}
