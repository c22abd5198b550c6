// Stands in for the Unity engine: Screen, a fixed 1280x720 landscape phone screen.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get { return 1280; } }
		public static int height { get { return 720; } }

		// 0, as the engine answers when the device does not report its dpi.
		public static float dpi { get { return 0f; } }
	}
}
