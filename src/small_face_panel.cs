using UnityEngine;

/// <summary>
/// A small friend's face.
/// </summary>
public class small_face_panel : MonoBehaviour {
	public WWWTexture FaceTexture;
}
