using UnityEngine;

/// <summary>
/// A one-line help shown over the battlefield; tagged "simple_help".
/// </summary>
public class simple_help_panel : MonoBehaviour {
	public static void Hide() {
		ObjectTag.DestroyGameObject(ObjectType.Dialog, "simple_help");
	}
}
