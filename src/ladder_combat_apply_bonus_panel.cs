using UnityEngine;

public class ladder_combat_apply_bonus_panel : MonoBehaviour {
	public UISprite sprite;
	public UILabel label;

	// Use this for initialization
	void Start()
	{
		
	}

	/// <summary>
	/// Drifts the notice 200 units up over three seconds, while the sprite and label fade out over
	/// one second after a half-second delay, so they are gone well before the movement ends.
	/// </summary>
	public void BeginDisappearing()
	{
		TweenPosition.Begin(
				gameObject, 3.0f, transform.localPosition + new Vector3(0, 200, 0));
		TweenAlpha ta1 = TweenAlpha.Begin(sprite.gameObject, 1.0f, 0);
		TweenAlpha ta2 = TweenAlpha.Begin(label.gameObject, 1.0f, 0);
		ta1.delay = ta2.delay = 0.5f;
	}
	
	// Update is called once per frame
	void Update()
	{
	}
}
