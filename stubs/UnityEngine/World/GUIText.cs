// Stands in for the Unity engine: GUIText, a text element whose material keeps the colour set on it (nothing is drawn).
namespace UnityEngine
{
	public sealed class GUIText : Behaviour
	{
		Material mMaterial;

		// The text's own material, made when first asked for.
		public Material material
		{
			get
			{
				if (mMaterial == null)
					mMaterial = new Material(new Shader("GUI/Text Shader"));
				return mMaterial;
			}
		}
	}
}
