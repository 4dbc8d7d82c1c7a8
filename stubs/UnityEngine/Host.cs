// Stand-in for the Unity engine: time, mouse input and the log, set and read by the host.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	/// <summary>
	/// The host advances the clock: set deltaTime and time before each frame.
	/// </summary>
	public static class Time
	{
		public static float deltaTime { get; set; }
		public static float time { get; set; }
	}

	/// <summary>
	/// The mouse state the host sets for the coming frame.
	/// </summary>
	public static class Input
	{
		private static readonly bool[] _held = new bool[3];
		private static readonly bool[] _down = new bool[3];
		private static readonly bool[] _up = new bool[3];
		private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();

		public static Vector3 mousePosition { get; set; }

		public static void SetMouseButton(int button, bool held, bool down, bool up)
		{
			_held[button] = held;
			_down[button] = down;
			_up[button] = up;
		}

		public static void SetAxis(string axisName, float value)
		{
			_axes[axisName] = value;
		}

		public static bool GetMouseButton(int button) { return _held[button]; }
		public static bool GetMouseButtonDown(int button) { return _down[button]; }
		public static bool GetMouseButtonUp(int button) { return _up[button]; }

		public static float GetAxis(string axisName)
		{
			float value;
			_axes.TryGetValue(axisName, out value);
			return value;
		}
	}

	/// <summary>
	/// Writes to Console.Out (the host may redirect it with Console.SetOut).
	/// </summary>
	public static class Debug
	{
		public static void Log(object message)
		{
			Console.Out.WriteLine(message);
		}

		public static void LogWarning(object message)
		{
			Console.Out.WriteLine("Warning: " + message);
		}

		public static void LogError(object message)
		{
			Console.Out.WriteLine("Error: " + message);
		}
	}
}
