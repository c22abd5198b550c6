// Stands in for the NGUI toolkit: the panel that holds widgets and clips them to a rectangle.
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	Vector4 mClipRange = Vector4.zero;
	bool mDepthPass = false;

	public Transform cachedTransform
	{
		get { return transform; }
	}

	/// <summary>
	/// Clipping rectangle: x and y its centre, z and w its width and height, in the panel's local space.
	/// </summary>
	public Vector4 clipRange
	{
		get { return mClipRange; }
		set { mClipRange = value; }
	}

	public bool depthPass
	{
		get { return mDepthPass; }
		set { mDepthPass = value; }
	}

	/// <summary>
	/// The nearest panel at or above trans; with none, one is added to the top of the hierarchy.
	/// </summary>
	public static UIPanel Find(Transform trans)
	{
		Transform t = trans;
		while (t != null)
		{
			UIPanel panel = t.GetComponent<UIPanel>();
			if (panel != null) return panel;
			if (t.parent == null) break;
			t = t.parent;
		}
		return (t != null) ? t.gameObject.AddComponent<UIPanel>() : null;
	}
}
