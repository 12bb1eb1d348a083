// Stand-in for UnityEngine.Application: the data folder that the host chooses, quitting, and the log.
using System;

namespace UnityEngine
{
	public enum NetworkReachability
	{
		NotReachable,
		ReachableViaCarrierDataNetwork,
		ReachableViaLocalAreaNetwork
	}

	public static class Application
	{
		public delegate void LogCallback(string condition, string stackTrace, LogType type);

		public static event LogCallback logMessageReceived;

		static string dataPath = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-standin");

		/// <summary>The host chooses the folder; it is made when it is set.</summary>
		public static string persistentDataPath
		{
			get { return dataPath; }
			set
			{
				dataPath = value;
				System.IO.Directory.CreateDirectory(value);
				PlayerPrefs.Load();
			}
		}

		public static int targetFrameRate { get; set; }

		public static NetworkReachability internetReachability
		{
			get { return NetworkReachability.NotReachable; }
		}

		public static string unityVersion
		{
			get { return "5.6.0f1"; }
		}

		public static void Quit()
		{
			Player.QuitRequested = true;
		}

		internal static void Write(string message, LogType type)
		{
			Console.WriteLine(type == LogType.Log ? message : type + ": " + message);
			LogCallback callback = logMessageReceived;
			if (callback != null)
			{
				callback(message, "", type);
			}
		}
	}
}
