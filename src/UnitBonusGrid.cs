/*
 * Lays out a fixed set of bonus buttons in a grid and fills them from a unit's or an NPC's medal
 * list, showing recorded medals, selectable new slots, or empty or placeholder slots. Init creates
 * the MaxButton buttons once, and both refresh methods call it so they work even before Start.
 * ClickButton asks the owner dialog, through SendMessage, to select or manage a bonus, or shows a
 * help panel for an empty slot. ShowTooltip toggles one shared tooltip that is created on first
 * use.
 */
using UnityEngine;

public class UnitBonusGrid : UI.ScriptBase
{
	public enum BonusType
		{
		Unit,
		NPC,
		CORPS,
	}
	public BonusType bonusType;
	public bool forUnit		{ get { return bonusType == BonusType.Unit; } }
	public bool forNPC		{ get { return bonusType == BonusType.NPC; } }
	public bool forCORPS	{ get { return bonusType == BonusType.CORPS; } }
	
	public GameObject ButtonPrefab;
	public GameObject TooltipPrefab;

	/// <summary>
	/// Cell size in local units; maxWidth below is the number of cells per row.
	/// </summary>
	public int width = 54;
	public int height = 54;

	public int maxWidth = 5;
	public int MaxButton = 10;
	
	_button_unit_bonus[] mButtons;
	_tooltip_unit_bonus tooltip;
	_button_unit_bonus curTooltipButton;
	public GameObject OwnerDialog;

	bool mInit = false;
    private void Start()
    {
        Init();
    }
	void Init()
	{
		if(!mInit)
		{
			mInit = true;
			mButtons = new _button_unit_bonus[MaxButton];
			for(int i = 0; i < mButtons.Length; i++)
			{
				AddButton(string.Empty);
			}
		}
	}
	void OnDisable()
	{
		if(tooltip != null)
		{
			Destroy(tooltip.gameObject);
			tooltip = null;
		}

		curTooltipButton = null;
	}
	void Update () 
	{
	}

	public void Clear()
	{
		for(int i = 0; mButtons != null && i < mButtons.Length; i++)
			if(mButtons[i] != null)
			{
				Destroy(mButtons[i].gameObject);
				mButtons[i] = null;
			}
	}
	
	public _button_unit_bonus GetButton(int index)
	{
		if(index >= 0 && mButtons != null && index < mButtons.Length)
			return mButtons[index];
		return null;
	}
	public _button_unit_bonus GetEmptyBonus()
	{
		// Slots that no longer exist (for example after Clear) are skipped.
		for(int i = 0; mButtons != null && i < mButtons.Length; i++)
			if(mButtons[i] != null && mButtons[i].isEmpty)
				return mButtons[i];
		return null;
	}
	
	public void AddButton(string medalID)
	{
		// The slot index is the current child count, and mButtons must already be allocated. No
		// button is added once MaxButton children exist.
		int index = transform.childCount;
		if(index >= MaxButton)
			return;

		GameObject added = AddPrefab(gameObject, ButtonPrefab, string.Format ("Bonus_{0:d2}", index + 1));
		added.transform.localPosition = GetButtonPos(index);
		
		_button_unit_bonus button = added.GetComponent<_button_unit_bonus>();
		button.SetButton(medalID, true);
		
		mButtons[index] = button;
	}
	
	Vector3 GetButtonPos(int index)
	{
		// With maxWidth 5 and 54-unit cells, index 7 is column 2, row 1, placed at (108, -54, 0);
		// rows grow downward.
		int col = index % maxWidth;
		int row = index / maxWidth;
		return new Vector3(col * width, -row * height, 0);
	}

	void HideTooltip()
	{
		if(tooltip != null)
		{
			UIHelper.SetActive (tooltip.gameObject, false);
		}
		curTooltipButton = null;
	}
	
	void ShowTooltip(_button_unit_bonus btn)
	{
		if(btn.isEmpty)
		{
			// An empty slot shows a help panel matched to the bonus type and hides the medal
			// tooltip instead.
			if(forUnit)			Util.AddHelpPanel("help_unitmedal_title", "help_unitmedal_desc", btn.Sprite_IconBG);
			else if(forNPC)		Util.AddHelpPanel("help_npc_level_title", "help_npc_level_desc", btn.Sprite_IconBG);
			else if(forCORPS)	Util.AddHelpPanel("help_corps_level_title", "help_corps_level_desc", btn.Sprite_IconBG);
			HideTooltip();
		}
		else if(btn == curTooltipButton)
		{
			// Clicking the button whose tooltip is open closes it.
			HideTooltip();
		}
		else
		{
			if(tooltip == null)
			{
				GameObject added = AddPrefab (gameObject, TooltipPrefab, "Tooltip");
				tooltip = added.GetComponent<_tooltip_unit_bonus>();
			}
			
			// The prefab's own local position acts as an offset from the button.
			tooltip.transform.localPosition = btn.transform.localPosition + TooltipPrefab.transform.localPosition;
			UIHelper.SetActive (tooltip.gameObject, true);
			
			curTooltipButton = btn;
			
			tooltip.UpdateInfo(btn.medalID);
		}
	}
	void ClickButton(_button_unit_bonus btn)
	{

		// Clicks do nothing outside the home mode.
		if(!Mode.AtHome)
			return;

		if(btn != null && btn.isNewSelect)
		{
			OwnerDialog.SendMessage("OnPopupSelectBonus", SendMessageOptions.DontRequireReceiver);
			HideTooltip();
		}
		else
		{
			for(int i = 0; mButtons != null && i < mButtons.Length; i++)
			{
				if(mButtons[i] == btn)
				{
					if(btn.isEmpty)
					{
						ShowTooltip (btn);
					}
					else
					{
						// The owner dialog receives the slot index, and a missing receiver is not
						// an error.
						OwnerDialog.SendMessage("OnPopupManageBonus", i, SendMessageOptions.DontRequireReceiver);
					}
					if(DebugHelper.enableLog)Debug.Log("Click:" + btn.gameObject.name);
					break;
				}
			}
		}
	}
	
	public void RefreshUnit(JsonUnit ju, bool showBasic)
	{
		Init();

		HideTooltip();
		
		for(int i = 0; mButtons != null && i < MaxButton; i++)
		{
			_button_unit_bonus button = mButtons[i];

			UIHelper.SetActive(button.gameObject, true);
			
			// A basic slot i shows medals[i] when one is recorded. Otherwise it is open when i + 1
			// < level, and only the owner sees it as a new, selectable slot. At level 3 with no
			// medals, slots 0 and 1 are open.
			if(showBasic)
			{
				if(ju.medals != null && i < ju.medals.Length)
				{
					string ratingName = ju.medals[i];
					button.SetButton(ratingName);
				}
				else if(i + 1 < ju.level)
				{
					if(Mode.IsMine())
						button.SetNewButton ();
					else
						button.SetButton(string.Empty);
				}
				else
				{
					button.SetButton(string.Empty);
				}
			}
			else if(i + GameConfig.MAX_UNIT_LEVEL < GameConfig.MAX_UNIT_PROMOTE_LEVEL)
			{
				// Promotion slots read the medal array starting at index MAX_UNIT_LEVEL - 1. Only
				// slots where i + MAX_UNIT_LEVEL is below MAX_UNIT_PROMOTE_LEVEL are shown;
				// unearned ones show the "promote" placeholder.
				int idx = i + GameConfig.MAX_UNIT_LEVEL - 1;
				if(ju.medals != null && idx < ju.medals.Length)
				{
					string ratingName = ju.medals[idx];
					button.SetButton(ratingName);
				}
				else if(idx + 1 < ju.level)
				{
					if(Mode.IsMine())
						button.SetNewButton (true);
					else
						button.SetButton(string.Empty);
				}
				else
				{
					button.SetButton("promote");
				}
			}
			else
			{
				UIHelper.SetActive(button.gameObject, false);
			}
		}
	}
	
	public void RefreshNPC(JsonAide npc)
	{
		Init();
		
		HideTooltip();
		
		for(int i = 0; mButtons != null && i < MaxButton; i++)
		{
			_button_unit_bonus button = mButtons[i];
			
			UIHelper.SetActive(button.gameObject, true);
			
			if(npc.medals != null && i < npc.medals.Length)
			{
				string ratingName = npc.medals[i];
				button.SetButton(ratingName);
			}
			else if(i < npc.level)
			{
				// NPC slots open while i < level, one slot more than for units: level 3 opens
				// slots 0 to 2.
				if(Mode.IsMine())
					button.SetNewButton ();
				else
					button.SetButton(string.Empty);
			}
			else
			{
				button.SetButton(string.Empty);
			}
		}
	}
}
