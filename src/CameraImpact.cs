using UnityEngine;

/// <summary>
/// Shakes a camera group, as when a bomb lands or a unit is killed: for the given time the group
/// is moved each frame by a random offset between min and max, then put back.
/// </summary>
public class CameraImpact : MonoBehaviour {

	private Vector3 mMin;
	private Vector3 mMax;
	private float mRemainTime;

	// The offset now added to the group's position.
	private Vector3 mOffset = Vector3.zero;

	/// <summary>
	/// A new impact replaces one still running.
	/// </summary>
	public void ImpactRandom(Vector3 min, Vector3 max, float time)
	{
		mMin = min;
		mMax = max;
		mRemainTime = time;
	}

	void LateUpdate()
	{
		if (mRemainTime <= 0f && mOffset == Vector3.zero) {
			return;
		}

		transform.localPosition -= mOffset;
		mOffset = Vector3.zero;

		if (mRemainTime > 0f) {
			mRemainTime -= Time.deltaTime;
			mOffset = new Vector3(Random.Range(mMin.x, mMax.x), Random.Range(mMin.y, mMax.y), Random.Range(mMin.z, mMax.z));
			transform.localPosition += mOffset;
		}
	}
}
