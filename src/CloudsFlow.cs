using UnityEngine;

/// <summary>
/// A cloud of the clouds panel drifting sideways; one that leaves Bound comes back in on the other
/// side. Bound is the screen with half a screen around it, in the panel's units.
/// </summary>
public class CloudsFlow : MonoBehaviour {
	public static Rect Bound;

	// Units per second to the right.
	public float speed = 10f;

	public static void Reset() {
		float w = Screen.width;
		float h = Screen.height;
		Bound = new Rect(-w, -h, w * 2f, h * 2f);
	}

	void Update() {
		Vector3 pos = transform.localPosition;
		pos.x += speed * Time.deltaTime;
		if (pos.x > Bound.xMax) {
			pos.x = Bound.xMin;
		}
		transform.localPosition = pos;
	}
}
