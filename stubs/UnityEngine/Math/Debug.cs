// Stands in for the Unity engine: Debug, which writes to the console (stdout).
using System;

namespace UnityEngine
{
	public enum LogType
	{
		Error = 0,
		Warning = 2,
		Log = 3,
		Exception = 4
	}

	public static class Debug
	{
		[ThreadStatic] static bool sInCallback;

		// A development build; set UNITY_DEBUG_BUILD=1 (or true). The phone release build answers false.
		public static bool isDebugBuild
		{
			get
			{
				string v = Environment.GetEnvironmentVariable("UNITY_DEBUG_BUILD");
				return v == "1" || string.Equals(v, "true", StringComparison.OrdinalIgnoreCase);
			}
		}

		public static void Log(object message)
		{
			Write(LogType.Log, "", message == null ? "Null" : message.ToString(), null);
		}

		public static void LogWarning(object message)
		{
			Write(LogType.Warning, "Warning: ", message == null ? "Null" : message.ToString(), null);
		}

		// The context object only selects the object in the editor's console.
		public static void LogWarning(object message, Object context)
		{
			LogWarning(message);
		}

		public static void LogError(object message)
		{
			Write(LogType.Error, "Error: ", message == null ? "Null" : message.ToString(), null);
		}

		// The engine reports an exception that a script did not catch through here.
		public static void LogException(Exception exception)
		{
			Write(LogType.Exception, "Exception: ", exception.GetType().Name + ": " + exception.Message, exception.StackTrace ?? "");
		}

		// Only the editor pauses here; a player goes on.
		public static void DebugBreak()
		{
			Write(LogType.Log, "", "Debug.DebugBreak", null);
		}

		// Lines show in the editor's scene view only; there is no renderer here, so nothing is drawn.
		public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration)
		{
		}

		static void Write(LogType type, string prefix, string text, string stackTrace)
		{
			Console.WriteLine(prefix + text);
			// The player's log shows where an exception came from.
			if (type == LogType.Exception && !string.IsNullOrEmpty(stackTrace))
				Console.WriteLine(stackTrace);
			Application.LogCallback handler = Application.sLogCallback;
			// A handler that logs again is not called for its own lines.
			if (handler == null || sInCallback)
				return;
			sInCallback = true;
			try
			{
				handler(text, stackTrace ?? new System.Diagnostics.StackTrace(2, true).ToString(), type);
			}
			finally
			{
				sInCallback = false;
			}
		}
	}
}
