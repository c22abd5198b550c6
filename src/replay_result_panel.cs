using UnityEngine;



public class replay_result_panel : MonoBehaviour {

	public UILabel Label_Text;
	
	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}

	/// <summary>
	/// Shows the given text as-is.
	/// </summary>
	public void	SetText(string text)
	{
		Label_Text.text = text;
	}
}
