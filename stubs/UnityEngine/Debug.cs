// Stand-in for UnityEngine.Debug: log lines go to standard output and to Application.logMessageReceived.
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error,
		Warning = 2,
		Log,
		Exception
	}

	public static class Debug
	{
		public static void Log(object message)
		{
			// A null message logs an empty line here; Unity logs the text Null.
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

		/// <summary>Nothing is drawn.</summary>
		public static void DrawLine(Vector3 start, Vector3 end, Color color)
		{
		}

		public static void LogException(Exception exception)
		{
			Application.Write(exception.ToString(), LogType.Exception);
		}
	}
}
