// Stand-in for Unity's legacy Input. There is no keyboard: the host says which keys are held with
// SetHeldKeys, from the next frame on. GetKey is "held", GetKeyDown "held now and not in the previous
// frame". Unity's default axes and buttons map onto keys: "Horizontal" left/right
// arrows and A/D, "Vertical" up/down arrows and W/S (-1, 0 or 1, no smoothing), "Confirm" Return, "Jump" Z
// and Space, "Cancel" Escape, "Attack 1" X. Any other axis or button name throws, as in Unity.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		static HashSet<KeyCode> s_Held = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_Previous = new HashSet<KeyCode>();
		static HashSet<KeyCode> s_Next = new HashSet<KeyCode>();

		// The keys held from the next frame on, until the next call.
		public static void SetHeldKeys(params KeyCode[] keys)
		{
			s_Next = new HashSet<KeyCode>(keys);
		}

		public static bool GetKey(KeyCode key)
		{
			return s_Held.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return s_Held.Contains(key) && !s_Previous.Contains(key);
		}

		public static float GetAxisRaw(string axisName)
		{
			switch (axisName)
			{
				case "Horizontal":
					return (Held(KeyCode.RightArrow, KeyCode.D) ? 1 : 0) - (Held(KeyCode.LeftArrow, KeyCode.A) ? 1 : 0);
				case "Vertical":
					return (Held(KeyCode.UpArrow, KeyCode.W) ? 1 : 0) - (Held(KeyCode.DownArrow, KeyCode.S) ? 1 : 0);
			}
			throw new ArgumentException("Input Axis " + axisName + " is not setup.");
		}

		public static float GetAxis(string axisName)
		{
			return GetAxisRaw(axisName);
		}

		public static bool GetButton(string buttonName)
		{
			foreach (KeyCode key in ButtonKeys(buttonName))
			{
				if (GetKey(key)) return true;
			}
			return false;
		}

		public static bool GetButtonDown(string buttonName)
		{
			foreach (KeyCode key in ButtonKeys(buttonName))
			{
				if (GetKeyDown(key)) return true;
			}
			return false;
		}

		static KeyCode[] ButtonKeys(string buttonName)
		{
			switch (buttonName)
			{
				case "Confirm": return new[] { KeyCode.Return };
				case "Jump": return new[] { KeyCode.Z, KeyCode.Space };
				case "Cancel": return new[] { KeyCode.Escape };
				case "Attack 1": return new[] { KeyCode.X };
			}
			throw new ArgumentException("Input Button " + buttonName + " is not setup.");
		}

		static bool Held(KeyCode a, KeyCode b)
		{
			return s_Held.Contains(a) || s_Held.Contains(b);
		}

		// Start of a frame: the keys set by the host become the held ones.
		internal static void NextFrame()
		{
			s_Previous = s_Held;
			s_Held = new HashSet<KeyCode>(s_Next);
		}

		internal static void ResetState()
		{
			s_Held = new HashSet<KeyCode>();
			s_Previous = new HashSet<KeyCode>();
			s_Next = new HashSet<KeyCode>();
		}
	}
}
