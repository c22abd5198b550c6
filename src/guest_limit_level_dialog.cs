using UnityEngine;

/// <summary>
/// Tells a guest that the level limit for guests is reached.
/// </summary>
public class guest_limit_level_dialog : MonoBehaviour {
	public UILabel descLabel;

	void OnClose() {
		Destroy(gameObject);
	}
}
