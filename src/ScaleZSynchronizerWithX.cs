using UnityEngine;

[ExecuteInEditMode]
public class ScaleZSynchronizerWithX : MonoBehaviour {

	// Use this for initialization
	void Start () {
		DoSync();
	}
	
	// Update is called once per frame
	void Update () {
		DoSync();
	}

	void DoSync()
	{
		float x = this.transform.localScale.x;
		float z = this.transform.localScale.z;
		// Keeps z scale equal to x scale, also in the editor; y is left alone.
		if( x != z )
		{
			Vector3 pos = this.transform.localScale;
			pos.z = pos.x;
			this.transform.localScale = pos;
		}
	}		
}
