/*
 * Pulses the object's x and y scale. Over each interval it grows from the starting scale by 30 per
 * second, then shrinks back; with an interval of 1, the scale peaks at +30.
 */
using UnityEngine;

public class Jolt : MonoBehaviour {
	Vector3 scale_;
	public float size_ = 10;					// 拡縮のサイズ。
	public float interval_ = 1;					// 拡縮する秒数。
	public float time_ = 0;

	private bool plus_ = true;

	// Use this for initialization
	void Start () {
		scale_ = gameObject.transform.localScale;
	}
	
	// Update is called once per frame
	void Update () {
		Run ();
	}

	private void Run()
	{
		time_ += Time.deltaTime;
		
		if(time_ < interval_){
			if(plus_){
				transform.localScale = new Vector3(scale_.x + (time_)*30, scale_.y + (time_)*30, scale_.z);
			}else{
				transform.localScale = new Vector3(scale_.x + (interval_-time_)*30, scale_.y + (interval_-time_)*30, scale_.z);
			}
		}else{
			// Flipping the direction and zeroing time_ starts the next half-cycle.
			plus_ = !plus_;
			time_ = 0;
		}
		
	}


}
