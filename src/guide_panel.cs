using UnityEngine;

/// <summary>
/// Guide panel: an aide or the general says one text, with an optional icon; a click closes it.
/// Tagged "guide", so callers wait for the tag to go away.
/// </summary>
public class guide_panel : MonoBehaviour {
	public enum NPCType {
		Adjutant,
		General,
	}

	public NPCAdjutant NPC;
	public UILabel Label_Desc;
	public UISprite Sprite_Icon;

	private string mLangDesc;
	private NPCType mNPCType = NPCType.Adjutant;
	private Vector3 orgIconScale;
	private bool mInit = false;

	void Start() {
		Init();
	}

	/// <summary>
	/// Runs once; SetHelp calls it too, so a panel filled before Start is ready.
	/// </summary>
	void Init() {
		if (mInit) {
			return;
		}
		NPC.Init();
		orgIconScale = Sprite_Icon.transform.localScale;
		mInit = true;
	}

	void Update() {
		NPC.Update();
	}

	public void SetHelp(string langDesc, string spriteName) {
		Init();

		mLangDesc = langDesc;
		Label_Desc.text = LangConf.GetText(langDesc);

		if (!string.IsNullOrEmpty(spriteName)) {
			UIHelper.SetActive(Sprite_Icon.gameObject, true);
			Sprite_Icon.spriteName = spriteName;
			Util.ResizeFixedSizeSprite(Sprite_Icon, orgIconScale);
		} else {
			UIHelper.SetActive(Sprite_Icon.gameObject, false);
		}

		SetNPCType(mNPCType);
	}

	/// <summary>
	/// The aide shows the player's own aide face; the general is the side's general.
	/// </summary>
	public void SetNPCType(NPCType type) {
		Init();

		mNPCType = type;
		bool isUS = Util.IsUS(mLangDesc);
		if (type == NPCType.General) {
			NPC.SetFace(Util.GetGeneralSpriteName(isUS), Util.GetGeneralName(isUS));
		} else {
			NPC.SetFace(Mode.GetNPCType(isUS));
		}
	}

	void OnClick() {
		OnClose();
	}

	void OnClose() {
		if (gameObject.activeInHierarchy) {
			gameObject.SetActive(false);
			Destroy(gameObject);
		}
	}
}
