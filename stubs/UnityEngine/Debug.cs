// Stand-in for UnityEngine.Debug: log lines go to standard output and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error,
		Assert,
		Warning,
		Log,
		Exception
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			Application.Write(Convert.ToString(message), LogType.Log);
		}

		public static void LogWarning(object message)
		{
			Application.Write(Convert.ToString(message), LogType.Warning);
		}

		public static void LogError(object message)
		{
			Application.Write(Convert.ToString(message), LogType.Error);
		}

		public static void LogException(Exception exception)
		{
			Application.Write(exception.ToString(), LogType.Exception);
		}
	}
}
