// Stands in for the Unity engine: the immediate-mode GUI, which draws nothing here (no renderer).
namespace UnityEngine
{
	public static class GUILayout
	{
		public static void Label(string text)
		{
		}
	}
}
