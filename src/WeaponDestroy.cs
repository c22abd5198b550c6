using UnityEngine;

public class WeaponDestroy : MonoBehaviour {
	float time_ = 0;
	float interval_ = 2f;

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		time_+= Time.deltaTime;

		if(time_ < interval_){
			// Alpha falls linearly from 1 to 0; at 1s of a 2s interval it is 0.5.
			renderer.material.color = new Color(1, 1, 1, (interval_-time_)/interval_);
		}else{
			Destroy(this);
			Destroy(gameObject);
		}

	}
}
