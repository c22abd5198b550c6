using UnityEngine;

public class FontColor : MonoBehaviour {
	public Color TextColor;
	
	// Use this for initialization
	void Start ()
	{
		// Applied once at start, so later changes to TextColor have no effect.
		guiText.material.color = TextColor;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
