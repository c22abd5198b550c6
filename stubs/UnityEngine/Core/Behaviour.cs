// Stands in for the Unity engine: a component that can be enabled and disabled.
namespace UnityEngine
{
	public class Behaviour : Component
	{
		internal bool mEnabled = true;

		public bool enabled
		{
			get { return mEnabled; }
			set
			{
				if (mEnabled == value)
					return;
				mEnabled = value;
				MonoBehaviour mb = this as MonoBehaviour;
				if (mb != null && !mDestroyed)
					mb.EnabledChanged();
			}
		}

		public bool isActiveAndEnabled
		{
			get { return mEnabled && !mDestroyed && mGameObject != null && mGameObject.activeInHierarchy; }
		}
	}
}
