using UnityEngine;

public class Rise : MonoBehaviour
{
	public float TargetZ;

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
		Vector3 position = transform.position;
		position.z = TargetZ;
		transform.position = position;
		// Only this component is removed, after one frame, so the height is set just once.
		Destroy(this);
	}
}
