// Stands in for the Unity engine: Light, which keeps its colour (nothing is lit).
namespace UnityEngine
{
	public sealed class Light : Behaviour
	{
		Color mColor = Color.white;

		public Color color
		{
			get { return mColor; }
			set { mColor = value; }
		}
	}
}
