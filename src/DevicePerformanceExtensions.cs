/// <summary>
/// The device's performance tier (read once by Jellies.Setup) and comparisons with it.
/// </summary>
public static class DevicePerformanceExtensions
{
	public static DevicePerformance CurrentDevicePerformance()
	{
		throw new System.NotImplementedException();
	}

	public static bool IsAtleastSemiHighEnd(this DevicePerformance performance)
	{
		return performance >= DevicePerformance.SemiHighEnd;
	}

	public static bool IsAtMostSemiLowEnd(this DevicePerformance performance)
	{
		return performance <= DevicePerformance.SemiLowEnd;
	}
}
