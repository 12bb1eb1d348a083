// Stand-in for UnityEngine.Screen, QualitySettings and SystemInfo: a fixed landscape Android tablet.
namespace UnityEngine
{
	public enum ScreenOrientation
	{
		LandscapeLeft = 3
	}

	public enum DeviceType
	{
		Handheld = 1,
		Desktop = 3
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 1280 by 800; Unity reports the current screen size.
		/// </summary>
		public static int width
		{
			get { return 1280; }
		}

		public static int height
		{
			get { return 800; }
		}

		public static float dpi
		{
			get { return 160f; }
		}

		public static ScreenOrientation orientation
		{
			get { return ScreenOrientation.LandscapeLeft; }
		}
	}

	public static class QualitySettings
	{
		public static int vSyncCount { get; set; }
	}

	public static class SystemInfo
	{
		public static DeviceType deviceType
		{
			get { return DeviceType.Handheld; }
		}

		public static string deviceModel
		{
			get { return "Stand-in Android tablet"; }
		}

		public static string deviceName
		{
			get { return "stand-in"; }
		}

		/// <summary>Megabytes of memory.</summary>
		public static int systemMemorySize
		{
			get { return 2048; }
		}

		public static bool supportsAccelerometer
		{
			get { return false; }
		}

		public static bool supportsGyroscope
		{
			get { return false; }
		}

		public static bool supportsLocationService
		{
			get { return false; }
		}

		public static bool supportsVibration
		{
			get { return false; }
		}
	}
}
