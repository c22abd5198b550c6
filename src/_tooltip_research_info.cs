using UnityEngine;

/// <summary>
/// Empty component.
/// </summary>
public class _tooltip_research_info : MonoBehaviour {

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
