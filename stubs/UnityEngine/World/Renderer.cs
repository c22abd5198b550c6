// Stands in for the Unity engine: Renderer and MeshRenderer, which hold materials and an enabled flag (nothing is drawn).
namespace UnityEngine
{
	public class Renderer : Component
	{
		Material mSharedMaterial;
		Material mInstance;
		bool mEnabled = true;

		public bool enabled
		{
			get { return mEnabled; }
			set { mEnabled = value; }
		}

		public Material sharedMaterial
		{
			get { return mSharedMaterial; }
			set { mSharedMaterial = value; }
		}

		// The first read copies the shared material into one of this renderer's own, as the engine does.
		public Material material
		{
			get
			{
				if (mSharedMaterial != null && mSharedMaterial != mInstance)
				{
					mInstance = (Material)Instantiate(mSharedMaterial);
					mInstance.name = mSharedMaterial.name + " (Instance)";
					mSharedMaterial = mInstance;
				}
				return mSharedMaterial;
			}
			set
			{
				mSharedMaterial = value;
				mInstance = value;
			}
		}
	}

	public class MeshRenderer : Renderer
	{
	}
}
