// Stands in for the NGUI toolkit: eases a panel's local position toward a target, frame by frame.
using UnityEngine;

public class SpringPanel : MonoBehaviour
{
	public delegate void OnFinished();

	public Vector3 target = Vector3.zero;
	public float strength = 10f;
	public OnFinished onFinished;

	UIPanel mPanel;
	UIDraggablePanel mDrag;
	float mThreshold = 0f;

	void Start()
	{
		mPanel = GetComponent<UIPanel>();
		mDrag = GetComponent<UIDraggablePanel>();
	}

	/// <summary>
	/// Each frame covers the share 1 - e^(-strength * dt) of the way left; the move ends on the target
	/// once less than 0.5% of the starting distance remains. A clipping panel keeps its clip rectangle
	/// on the same spot while it moves.
	/// </summary>
	void Update()
	{
		Vector3 before = transform.localPosition;
		if (mThreshold == 0f) mThreshold = (target - before).magnitude * 0.005f;

		float share = 1f - (float)System.Math.Exp(-strength * Time.deltaTime);
		Vector3 after = before + (target - before) * share;
		bool trigger = false;
		if ((after - target).magnitude <= mThreshold)
		{
			after = target;
			enabled = false;
			trigger = true;
		}
		transform.localPosition = after;

		if (mPanel != null)
		{
			Vector3 offset = after - before;
			Vector4 cr = mPanel.clipRange;
			cr.x -= offset.x;
			cr.y -= offset.y;
			mPanel.clipRange = cr;
		}
		if (mDrag != null) mDrag.UpdateScrollbars();
		if (trigger && onFinished != null) onFinished();
	}

	/// <summary>
	/// Starts (or retargets) the spring on go.
	/// </summary>
	public static SpringPanel Begin(GameObject go, Vector3 pos, float strength)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.target = pos;
		sp.strength = strength;
		sp.onFinished = null;
		sp.mThreshold = 0f;
		sp.enabled = true;
		return sp;
	}
}
