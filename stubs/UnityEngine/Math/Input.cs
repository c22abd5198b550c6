// Stands in for the Unity engine: Input, with no touch screen, mouse or keyboard pressed.
using System;

namespace UnityEngine
{
	public enum KeyCode
	{
		Escape = 27,
		Space = 32,
		C = 99,
		X = 120,
		UpArrow = 273,
		DownArrow = 274,
		Home = 278,
		End = 279
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2
	}

	public struct Touch
	{
		public Vector2 position { get; }
		public Vector2 deltaPosition { get; }
		public TouchPhase phase { get; }
	}

	public static class Input
	{
		public static int touchCount { get { return 0; } }

		// As the engine does for an index with no touch.
		public static Touch GetTouch(int index)
		{
			throw new ArgumentException("Index out of bounds.");
		}

		public static Vector3 mousePosition { get { return Vector3.zero; } }

		public static bool GetMouseButton(int button) { return false; }
		public static bool GetMouseButtonDown(int button) { return false; }
		public static bool GetMouseButtonUp(int button) { return false; }
		public static bool GetKeyDown(KeyCode key) { return false; }
	}

	public static class Handheld
	{
		// No device to vibrate: it is logged.
		public static void Vibrate()
		{
			Debug.Log("Handheld.Vibrate");
		}
	}
}
