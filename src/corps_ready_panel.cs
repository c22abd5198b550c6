using UnityEngine;

public class corps_ready_panel : MonoBehaviour {
	
	public UILabel corpsName;
	public UILabel forceName;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	/// <summary>
	/// turn and totalturn are shown as given, for example "name (2/5)".
	/// </summary>
	public void UpdateInfo(string _corpsName, int turn, int totalturn, CorpsCombatForce corpsForce) {
		corpsName.text = _corpsName;
		forceName.text = string.Format("{0} ({1}/{2})", corpsForce.nickname, turn, totalturn);
	}
}
