using UnityEngine;

/// <summary>
/// One thing the new player level opens, in the level-up dialog: an icon, its name and what it
/// is.
/// </summary>
public class user_levelup_item_column : MonoBehaviour
{
	public UISprite Sprite_Icon;
	public UILabel Label_Name;
	public UILabel Label_Desc;

	private Vector3 orgIconScale;
	private bool mInit = false;

	void Init()
	{
		if (mInit)
			return;
		orgIconScale = Sprite_Icon.transform.localScale;
		mInit = true;
	}

	public void SetItem(JsonUnitType jut)
	{
		Set(jut.sprite, jut.name, LangConf.GetText("text_levelup_new_unit"));
	}

	/// <summary>
	/// buildingLevel is the building level the player's level now allows.
	/// </summary>
	public void SetItem(JsonBuildingType jbt, int buildingLevel)
	{
		string desc = buildingLevel > 1
			? string.Format(LangConf.GetText("text_levelup_building_level"), buildingLevel)
			: LangConf.GetText("text_levelup_new_building");
		Set(jbt.sprite, jbt.name, desc);
	}

	public void SetItem(JsonTacticType jtt)
	{
		Set(jtt.sprite, jtt.name, LangConf.GetText("text_levelup_new_tactic"));
	}

	public void SetMapExpand(int addCount)
	{
		Set("icon_expand", LangConf.GetText("text_levelup_map_expand"),
			string.Format(LangConf.GetText("text_levelup_map_expand_desc"), addCount));
	}

	public void SetEnableMedalFever()
	{
		Set("icon_medal", LangConf.GetText("text_levelup_medal_fever"), LangConf.GetText("text_levelup_medal_fever_desc"));
	}

	void Set(string sprite, string name, string desc)
	{
		Init();
		Sprite_Icon.spriteName = sprite;
		Util.ResizeFixedSizeSprite(Sprite_Icon, orgIconScale);
		Label_Name.text = name;
		Label_Desc.text = desc;
	}
}
