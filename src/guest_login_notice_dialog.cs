using UnityEngine;

/// <summary>
/// Asks a guest to confirm; the answer goes to the given callbacks and the dialog closes.
/// </summary>
public class guest_login_notice_dialog : MonoBehaviour {
	public UILabel descLabel;

	public Delegate.VoidDelegate OKCallback;
	public Delegate.VoidDelegate CancelCallback;

	void OnOK() {
		Destroy(gameObject);
		if (OKCallback != null) {
			OKCallback();
		}
	}

	void OnCancel() {
		Destroy(gameObject);
		if (CancelCallback != null) {
			CancelCallback();
		}
	}
}
