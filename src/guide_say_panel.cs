using UnityEngine;
using System.Collections;

/// <summary>
/// A short line said by the player's aide; it closes itself after the given time. Tagged
/// "guide_say".
/// </summary>
public class guide_say_panel : MonoBehaviour {
	public NPCAdjutant NPC;
	public UILabel Label_Say;

	private bool mInit = false;

	void Start() {
		Init();
	}

	void Init() {
		if (mInit) {
			return;
		}
		NPC.Init();
		mInit = true;
	}

	void Update() {
		NPC.Update();
	}

	public void SetSay(string langDesc, float showTime) {
		Init();

		Label_Say.text = LangConf.GetText(langDesc);
		NPC.SetFace(Mode.GetNPCType(Util.IsUS(langDesc)));

		StopAllCoroutines();
		StartCoroutine(CO_Close(showTime));
	}

	IEnumerator CO_Close(float showTime) {
		yield return new WaitForSeconds(showTime);
		Destroy(gameObject);
	}
}
