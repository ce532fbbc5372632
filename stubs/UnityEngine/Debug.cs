// Stand-in for Unity's Debug: Log to standard output, LogError to standard error. No
// console window, no stack traces, no Assert/DrawLine.
using System;

namespace UnityEngine
{
	public static class Debug
	{
		public static void Log(object message)
		{
			Console.WriteLine(message == null ? "Null" : message.ToString());
		}

		public static void LogError(object message)
		{
			Console.Error.WriteLine("Error: " + (message == null ? "Null" : message.ToString()));
		}
	}
}
