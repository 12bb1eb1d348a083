/// <summary>
/// The device's performance tier (read once by Jellies.Setup) and comparisons with it.
/// </summary>
public static class DevicePerformanceExtensions
{
	/// <summary>
	/// The tier by the device's memory: up to 512 MB is low end, each further 512 MB a tier up.
	/// </summary>
	public static DevicePerformance CurrentDevicePerformance()
	{
		int tier = (UnityEngine.SystemInfo.systemMemorySize - 1) / 512;
		return (DevicePerformance)UnityEngine.Mathf.Clamp(tier, (int)DevicePerformance.LowEnd, (int)DevicePerformance.HighEnd);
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
