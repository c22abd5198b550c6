using UnityEngine;

public class NPCTouchAction : MonoBehaviour {

	[HideInInspector]
	public NPCAdjutant NPC;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnClickNPC()
	{
		if( NPC != null )
		{
			// Integer Range excludes 4, so picks Normal, Happy, Sad or Confusion for half a
			// second.
			NPC.SetEmotion((NPCAdjutant.Emotion)Random.Range(0, 4) , 0.5f );
		}
	}
}
