/*
 * Adds the signal back panel as a child at a fixed offset. It then polls each frame until a
 * BuildingControl exists and hooks its animated sprite so that every animation event mirrors the
 * sprite horizontally.
 */
using UnityEngine;

using UI;

public class SignalmanController : ScriptBase {
	BuildingControl _bc;
	
	GameObject signalPanel;

	void Start () {
		signalPanel = AddPrefab(gameObject, WarcloudApp.BC.SignalManBackPanel, "signalpanel");
		signalPanel.transform.localPosition = new Vector3(22.0f, 8.0f, 0.1f);
	}
	
	void Update () {
		if (_bc == null) {
			_bc = gameObject.GetComponent<BuildingControl>();
			if (_bc != null) {
				tk2dAnimatedSprite sp = _bc.GetComponent<tk2dAnimatedSprite>();
				sp.animationEventDelegate = new tk2dAnimatedSprite.AnimationEventDelegate(this.AnimationEventDelegate);
			}
		}
	}
	
	void AnimationEventDelegate(tk2dAnimatedSprite sprite, tk2dSpriteAnimationClip clip, tk2dSpriteAnimationFrame frame, int frameNum) {
		sprite.FlipX();
	}
}
