// Stands in for the Unity engine (UnityEngine), which does not run here: the input that the host sets (mouse,
// keys, scroll wheel, gyroscope) and the GUI events, as the project's scripts read them.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Return = 13,
		Escape = 27,
		Space = 32,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12
	}

	public struct Touch
	{
		public Vector2 position;
	}

	public class Gyroscope
	{
		public Quaternion attitude { get; internal set; }
		public bool enabled { get; set; }
	}

	public class Compass
	{
		public bool enabled { get; set; }
	}

	/// <summary>The state of this frame, from what the host set (see Host).</summary>
	public static class Input
	{
		static readonly Gyroscope Gyro = new Gyroscope { attitude = Quaternion.identity };
		static readonly Compass TheCompass = new Compass();

		internal static Vector3 mouse, previousMouse;
		internal static bool button, previousButton;
		internal static float scroll;
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>(), previousKeys = new HashSet<KeyCode>();

		public static Vector3 mousePosition { get { return mouse; } }
		public static int touchCount { get { return 0; } }
		public static Gyroscope gyro { get { return Gyro; } }
		public static Compass compass { get { return TheCompass; } }

		public static bool GetMouseButton(int index) { return index == 0 && button; }
		public static bool GetMouseButtonDown(int index) { return index == 0 && button && !previousButton; }
		public static bool GetMouseButtonUp(int index) { return index == 0 && !button && previousButton; }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !previousKeys.Contains(key); }

		public static Touch GetTouch(int index)
		{
			return new Touch();
		}

		/// <summary>Horizontal and Vertical from the arrows and WASD; Mouse X and Y from the move (0.1 a pixel).</summary>
		public static float GetAxis(string axisName)
		{
			switch (axisName)
			{
				case "Horizontal": return Key(KeyCode.RightArrow, KeyCode.D) - Key(KeyCode.LeftArrow, KeyCode.A);
				case "Vertical": return Key(KeyCode.UpArrow, KeyCode.W) - Key(KeyCode.DownArrow, KeyCode.S);
				case "Mouse X": return (mouse.x - previousMouse.x) * 0.1f;
				case "Mouse Y": return (mouse.y - previousMouse.y) * 0.1f;
				case "Mouse ScrollWheel": return scroll;
				default: return 0f;
			}
		}

		static float Key(KeyCode arrow, KeyCode letter)
		{
			return keys.Contains(arrow) || keys.Contains(letter) ? 1f : 0f;
		}

		internal static void Reset()
		{
			mouse = previousMouse = Vector3.zero;
			button = previousButton = false;
			scroll = 0f;
			keys = new HashSet<KeyCode>();
			previousKeys = new HashSet<KeyCode>();
			Gyro.attitude = Quaternion.identity;
			Gyro.enabled = false;
			TheCompass.enabled = false;
		}
	}

	public enum EventType
	{
		MouseDown = 0,
		MouseUp = 1,
		KeyDown = 4,
		KeyUp = 5,
		Repaint = 7,
		Layout = 8,
		mouseDown = 0,
		mouseUp = 1,
		keyDown = 4,
		keyUp = 5,
		repaint = 7,
		layout = 8
	}

	public class Event
	{
		public static Event current { get; internal set; }

		public EventType type;
		public KeyCode keyCode;
		/// <summary>In GUI pixels, from the top left.</summary>
		public Vector2 mousePosition;
		internal bool press;
	}
}
