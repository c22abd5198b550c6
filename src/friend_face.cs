using UnityEngine;

/// <summary>
/// The face of a friend column.
/// </summary>
public class friend_face : MonoBehaviour {
	public WWWTexture FaceTexture;
}
