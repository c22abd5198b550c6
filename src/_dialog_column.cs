/*
 * Fills one row of a list dialog: a product image, a name label, an owned-count group, a top icon
 * and one action button. The button shows either as a normal button with up to two cost icons or
 * as a cash button. Sync must run before any setter, because it records the original icon scales
 * and label positions that SetCostIcon and SetButton offset from; Start calls it, and the mSync
 * flag makes later calls do nothing. InitBattleUnit and the two InitBattleObstacle overloads fill
 * the row from battle data and finish through the button setters, which keep buttonActive in step
 * with the shown state.
 */
using System;
using System.Collections.Generic;
using UT;
using UI;
using UnityEngine;


public class _dialog_column : MonoBehaviour
{
	public LabelButtonObjects Product;

	public _CountObjects Have;

	public _TopIconObjects TopIcon;

	public MixedSprite ProductImage;

	public SpriteObject NeighborImage;

	public SpriteLabelButtonObjects Normal;
	
	public UISprite CostIcon;
	public UILabel CostLabel2;
	public UISprite CostIcon2;
	public GameObject Trans_CostIcon1;
	public GameObject Trans_CostLabel1;
	/// <summary>
	/// Holds the last array passed to SetCostItems; InitBattleObstacle(JsonGameItem) builds its own
	/// local array of the same name and does not touch this field.
	/// </summary>
	private CostItem[] costItems;
	
	/// <summary>
	/// Recorded once in Sync; SetCostIcon always offsets from these saved values, so repeated calls
	/// do not push the labels further each time.
	/// </summary>
	private Vector3 orgCostIconScale;
	private Vector3 orgCostIcon2Scale;
	private Vector3 orgNormalLabelPos;
	private Vector3 orgProductLabelPos;

	public Vector3 orgCashLabelPos;
	public SpriteLabelButtonObjects Cash;
	public UISprite cashIcon;
	
	/// <summary>
	/// True when the last button setter showed an enabled button: the normal and yellow setters set
	/// it, the disable setter clears it, and the cash setter copies its enableCash argument.
	/// </summary>
	public bool buttonActive;
	public _LockObjects Lock;

	public GameObject Researched;
	
	public UISlicedSprite NormalBG;

	//연동된 객체 정보 담기
	[HideInInspector] public object ownerData;
	[HideInInspector] public object ownerData2;

	bool mSync = false;
	
	void Start()
	{
		Sync();
	}
	
	/// <summary>
	/// Runs its body at most once per instance; a caller that sets up a row before Start can call
	/// it first, and Start's own call then does nothing.
	/// </summary>
	public void Sync()
	{
		if(mSync == false)
		{
			Product.Sync();
			Have.Sync();
			TopIcon.Sync();
			ProductImage.Sync();
			NeighborImage.Sync();
			Normal.Sync();
			Cash.Sync();
			Lock.Sync();

			NGUITools.SetActive(Researched, false);
			NGUITools.SetActive(TopIcon.Group, false);
			
			// These snapshots must be taken before any cost icon is set, because SetCostIcon moves
			// and resizes the same objects.
			orgCostIconScale = CostIcon.transform.localScale;
			orgCostIcon2Scale = CostIcon2.transform.localScale;
			orgNormalLabelPos = Normal.Label.labelObject.transform.localPosition;
			orgProductLabelPos = Product.Label.labelObject.transform.localPosition;
			orgCashLabelPos = Cash.Label.labelObject.transform.localPosition;
			
			Have.CountTitleLabel.text = LangConf.GetText("HaveItemTitle");
			
			mSync = true;
		}
	}
	
	// Update is called once per frame
	void Update () {
	}

	/// <summary>
	/// Public entry that picks the normal or disabled style; the private SetButton(string, string)
	/// overload further down does the actual sprite swap.
	/// </summary>
	public void SetButton(bool enable, string labelText)
	{
		if(enable)
		{
			SetNormalButton(labelText);
		}
		else
		{
			SetDisableButton(labelText);
		}
	}

	public void SetNormalYellowButton(string labelText)
	{
		SetButton("btn_barrackinfo_social_Normal", labelText);
		buttonActive = true;
	}
	
	/// <summary>
	/// A null or empty array leaves the icons as they were. With two or more items only the first
	/// two are shown, the first as main icon and the second as sub icon; a single item is shown
	/// alone with empty sub values, which hides the second icon.
	/// </summary>
	public void SetCostItems(CostItem[] _costItems)
	{
		costItems = _costItems;
		
		if(_costItems != null && _costItems.Length > 0)
		{
			if(_costItems.Length >= 2)
			{
				var a = costItems[0];
				var b = costItems[1];
				
				SetCostIcon(a.Icon, a.Value, b.Icon, b.Value);
			}
			else
			{
				var a = costItems[0];
				
				SetCostIcon(a.Icon, a.Value, string.Empty, string.Empty);
			}
		}
	}
	
	/// <summary>
	/// Returns false and changes nothing when mainIcon is empty. The cost label is shifted right by
	/// half the original main icon width, for example 15 units for an icon scaled 30 wide.
	/// </summary>
	public bool SetCostIcon(string mainIcon, string costValue, string subIcon, string subValue)
	{
		//N> 대표 아이콘. 필수임
		if(!string.IsNullOrEmpty(mainIcon))
		{
			UIHelper.SetActive(CostIcon.gameObject, true);
			
			CostIcon.spriteName = mainIcon;
			Normal.Label.label_.text = costValue;
			Vector3 mainLabelPos = new Vector3(orgCostIconScale.x * 0.5f, 0.0f, 0.0f);
			Normal.Label.labelObject.transform.localPosition = orgNormalLabelPos + mainLabelPos;

			//N> 서브 아이콘. 선택사항임			
			if(!string.IsNullOrEmpty(subIcon))
			{
				// With a sub icon the product label moves up 5 units, the main icon and cost label
				// take the transforms of Trans_CostIcon1 and Trans_CostLabel1, and both icons are
				// resized to the second icon's original scale so they match.
				UIHelper.SetActive(CostIcon2.gameObject, true);
				UIHelper.SetActive(CostLabel2.gameObject, true);
				
				CostIcon2.spriteName = subIcon;
				CostLabel2.text = subValue;
				Vector3 pos2 = orgProductLabelPos;
				pos2.y += 5.0f;
				Product.Label.labelObject.transform.localPosition = pos2;
				UIHelper.ApplyTransform(CostIcon.gameObject, Trans_CostIcon1);
				UIHelper.ApplyTransform(Normal.Label.labelObject, Trans_CostLabel1);
				
				Util.ResizeFixedSizeSprite(CostIcon, orgCostIcon2Scale);
				Util.ResizeFixedSizeSprite(CostIcon2, orgCostIcon2Scale);
			}
			else
			{
				// Without a sub icon the second icon and label are hidden and the main icon
				// returns to its own original scale, undoing any earlier two-icon layout.
				UIHelper.SetActive(CostIcon2.gameObject, false);
				UIHelper.SetActive(CostLabel2.gameObject, false);
				Util.ResizeFixedSizeSprite(CostIcon, orgCostIconScale);
			}
			
			return true;
		}
		
		return false;
	}
	
	public void SetCashButton(bool enableCash)
	{
		// Passing -1 keeps the cash label's current text, since the overload below writes the
		// amount only when it is zero or more.
		SetCashButton(enableCash, -1);
	}

	/// <summary>
	/// Shows the cash button in place of the normal one; the label, button sprite and cash icon
	/// share one color, the disabled color when enableCash is false.
	/// </summary>
	public void SetCashButton(bool enableCash, int cash)
	{
		Cash.SetActive(true);
		Normal.SetActive(false);
		if(cash >= 0)
		{
			Cash.Label.label_.text = cash.ToString();
		}
		Color c = !enableCash ? Util.ColorDisable : Util.ColorNormal;
		Cash.Label.label_.color = c;
		Cash.Sprite.sprite_.color = c;
		cashIcon.color = c;
		buttonActive = enableCash;
	}
	
	public void SetNormalButton()
	{
		SetNormalButton(null);
	}
	
	public void SetNormalButton(string labelText)
	{
		SetButton("btn_sub_Normal", labelText);
		buttonActive = true;
	}
	
	public void SetDisableButton()
	{
		SetDisableButton(null);
	}
	
	public void SetDisableButton(string labelText)
	{
		SetButton("btn_sub_Disable", labelText);
		buttonActive = false;
	}
	
	/// <summary>
	/// Shared by the normal, yellow and disabled setters: hides the cash button and every cost icon
	/// and swaps the button sprite. A null or empty labelText keeps the previous text and position,
	/// so a label moved by SetCostIcon stays moved.
	/// </summary>
	private void SetButton(string buttonSprite, string labelText)
	{
		Cash.SetActive(false);
		Normal.SetActive(true);
		UIHelper.SetActive(CostIcon.gameObject, false);
		UIHelper.SetActive(CostIcon2.gameObject, false);
		UIHelper.SetActive(CostLabel2.gameObject, false);
		if(!string.IsNullOrEmpty(labelText))
		{
			Normal.Label.label_.text = labelText;
			Normal.Label.labelObject.transform.localPosition = orgNormalLabelPos;
		}
		// Sprite 에 붙은 UIButtonObject 비활성화하면 자동으로 DisabledSprite 설정이 된다.
		Normal.Sprite.sprite_.spriteName = buttonSprite;
	}

	
	/// <summary>
	/// Forwards a click to the product button's OnClick receivers; the option means no error when
	/// none exists.
	/// </summary>
	public void ClickTooltip()
	{
		Product.Button.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}
	
	
	/// <summary>
	/// ownerData keeps the unit so other code can read back which unit the row shows. Unique units
	/// are tinted, and units at 0 hp or below are drawn at half alpha.
	/// </summary>
	public void InitBattleUnit(JsonUnit _ju)
	{
		ownerData = _ju;

		JsonUnitType jut = Mode.meta.unitTypes[_ju.unit_type];
		ProductImage.SetUnitSprite(_ju.unit_type);
		
		bool isUnique = _ju.isUnique;
		if(isUnique)
		{
			ProductImage.color = Util.ColorUniqueUnit;
		}
		
		float uniqueAlpha = _ju.hp > 0 ? 1.0f : 0.5f;
		ProductImage.SetAlpha(uniqueAlpha);

		string nickname = _ju.nameColorStr + UIHelper.LocalizeUnitNickname(_ju, jut);
		
		string lvStr =  string.Format(LangConf.GetText("text_unit_name_level"), _ju.level, nickname);
		
		// The HP line gets a red color tag at exactly 0 hp and an orange one when below maximum;
		// for example hp 40 of 100 gives "[E08030]40 / 100", and full hp gives plain "100 / 100".
		string hpStr = string.Empty;
		if(_ju.hp == 0)
		{
			hpStr = "[f03030]";
		}
		else if(_ju.hp < _ju.hp_max)
		{
			hpStr = "[E08030]";
		}
		
		hpStr += _ju.hp + " / " + _ju.hp_max;

		string labelText = lvStr + "\n" + hpStr;
		Product.Label.label_.text = labelText;

		Have.SetActive(false);
		NeighborImage.SetActive(false);
		Lock.SetActive(false);
		Cash.SetActive(false);

		TopIcon.SetIcon(Util.GetUnitIcon(), jut.leadership.ToString());

		// Stays true when no battle menu anchor is reachable; otherwise the anchor's current
		// combat type decides whether this unit type may be deployed, which picks the button text
		// and whether a cost is shown.
		bool isCombatType = true;
		if(WarcloudApp.BF != null && WarcloudApp.BF.UI != null && WarcloudApp.BF.UI.MenuNew != null)
		{
			var anchor = WarcloudApp.BF.UI.MenuNew.GetComponent<_B_MenuNew_Anchor>();
			if(anchor != null)
			{
				isCombatType = !UT.CombatHelper.IsUnusableUnitType(_ju.unit_type, anchor.mCombatIssue.JCombatType);
			}
		}

		string labelBtn = LangConf.GetText(isCombatType ? "text_subbutton_set" : "text_subbutton_unable_deploy");

		Normal.Label.label_.text = labelBtn;
		
		//정보 팝업일때는 코스트 아이콘 세팅 안함.
		if(isCombatType && !ContentsConfig.pvpMapEditor && !ContentsConfig.corpsMapEditor)
		{
			ProductHelper.SetButtonCost(this, jut.combat_cost);
			
			//전투 배치 시스템 배틀 테스트용 버튼 색 처리
			if(DebugConfig.isBattleEditor)
			{
				NormalBG.spriteName = (jut.nationality == "us" ? "btn_barrack_finish_Normal" : "btn_barrack_cancel_Normal");
			}
		}		
	}
	
	
	/// <summary>
	/// Shows a combat obstacle type: the label gets "block" for the block category, otherwise its
	/// HP. Nothing here sets the button state or ownerData.
	/// </summary>
	public void InitBattleObstacle(JsonCombatObstacleType obs)
	{
		ProductImage.SetBuildingSprite(obs.sprite);
		
		string catStr = (obs.category == "block" ? "\nblock" : "\nHP=" + obs.hp);
		Product.Label.label_.text = obs.name + catStr;
		
		Have.SetActive(false);
		NeighborImage.SetActive(false);
		Lock.SetActive(false);
		Cash.SetActive(false);

		Normal.Label.label_.text = LangConf.GetText("text_subbutton_set");
	}
	
	//GameItem 획득한 갯수와 배치한 갯수 같이 표시
	public void InitBattleObstacle(JsonGameItem gi)
	{
		JsonGameItemType item_type;
		
		// When the battlefield core is missing or the item type is unknown, the row is left
		// unchanged.
		if(
			WarcloudApp.BF != null &&
			WarcloudApp.BF.CoreScript != null &&
			Mode.meta.gameItemTypes.TryGetValue(gi.item_type, out item_type)
		)
		{
			//N> 정보 창에도 같이 표시하여 업그레이드 등을 할 때 체크하기 위해.
			ownerData = gi;
			
			string itName = item_type.id;
			
			var bf = WarcloudApp.BF.CoreScript;
			
			// Evaluates to true when the battle editor is off and the two map editors are not both
			// on, or when any of the ladder, corps or secret weapon combat modes is on; it is
			// passed on to the deployed-count queries.
			bool isCombat = !DebugConfig.isBattleEditor && !ContentsConfig.pvpMapEditor ||
							!DebugConfig.isBattleEditor && !ContentsConfig.corpsMapEditor ||
							(ContentsConfig.ladderCombatMode || ContentsConfig.corpsCombatMode || ContentsConfig.secretWeaponMode);
			
			int dCount = bf.GetDeployedObstacleCount(itName, isCombat);
			bool isDetector = item_type.category == "mine-detector";
			bool isDynamite = item_type.category == "dynamite";
			bool isRemoveHiding = item_type.category == "remove-hiding";
			bool isMine = item_type.isMine;
			
			// Detectors, dynamite and hiding removers show a plain owned number and get their own
			// button text; every other item shows deployed/owned.
			bool isExtraCount = isDetector || isDynamite || isRemoveHiding;
			
			string itemName = item_type.name;
			
			JsonCombatObstacleType fo_type = null;
			if(item_type.category == "obstacle")
			{
				ProductImage.SetBuildingSprite(item_type.sprite);
				
				if(Mode.meta.combatObstacleTypes.TryGetValue(item_type.id, out fo_type) && fo_type != null)
				{
					if(fo_type.category != "mine")
					{
						itemName += "\n[" + Util.ColorGameOrangeStr + "]" + LangConf.GetText("text_hp") + " " + fo_type.hp;
					}
					else
					{
						itemName += "\n[" + Util.ColorGameOrangeStr + "]" + LangConf.GetText("text_ability_attack") + " " + fo_type.damage;

					}
				}
			}
			else
			{
				ProductImage.nsprite.atlas = WarcloudApp.Main.Script.atlasBasecamp;
				ProductImage.SetSprite(item_type.sprite);
			}
			
			Product.Label.label_.text = itemName;
			
			Have.SetActive(true);
			Have.CountTitleLabel.text = LangConf.GetText(!isExtraCount ? "text_dialog_combat_obstacle" : "text_dialog_combat_mine_detector");
			string countStr = string.Empty;
			//N> 지뢰나 위장물체 해제장치일 때는 배치한 지뢰 갯수 표시 안함.
			if(isExtraCount)
			{
				countStr = gi.count.ToString();
			}
			else
			{
				// For example 2 deployed of 5 owned shows "2/5".
				countStr = dCount.ToString() + "/" + gi.count.ToString();
			}
			
			Have.Count.label_.text = countStr;
			
			NeighborImage.SetActive(false);
			Lock.SetActive(false);
			Cash.SetActive(false);
			
			bool isButtonEnable = true;
			string buttonLabel = string.Empty;
			// Detector and dynamite buttons are enabled only while the use count is below the
			// server maximum, so 3 of 3 disables them; the hiding remover asks the battlefield
			// whether anything needs removing.
			if(isDetector)
			{
				int cur = ContentsValue.detectMineCount;
				int max = Util_ServerValue.GetMaxMineDetectorCount();
				
				buttonLabel = string.Format(LangConf.GetText("text_subbutton_detect"), cur, max);
				
				isButtonEnable = (cur < max);
			}
			else if(isDynamite)
			{
				int cur = ContentsValue.dynamiteCount;
				int max = Util_ServerValue.GetMaxDynamiteCount();
				
				buttonLabel = string.Format(LangConf.GetText("text_subbutton_dynamite"), cur, max);
				
				isButtonEnable = (cur < max);
			}
			else if(isRemoveHiding)
			{
				buttonLabel = LangConf.GetText("text_subbutton_remove_hiding");
				isButtonEnable = bf.IsNeedRemoveHiding();
			}
			else
			{
				buttonLabel = LangConf.GetText("text_subbutton_set");
			}
			Normal.Label.label_.text = buttonLabel;
			
			// Every kind also needs at least one owned item and fewer deployed than owned, so 5
			// deployed of 5 owned disables the button.
			isButtonEnable = isButtonEnable && (gi.count > 0 && dCount < gi.count);
			
			if(!isDetector && !isDynamite && !isRemoveHiding)
			{
				// In the PvP or corps editors and modes a placed item must also fit the side's
				// total limit: with 8 already deployed, a size count of 2 and a maximum of 10, 8 +
				// 2 <= 10 still passes.
				if(ContentsConfig.pvpMapEditor || ContentsConfig.corpsMapEditor || ContentsConfig.ladderCombatMode || ContentsConfig.corpsCombatMode || ContentsConfig.secretWeaponMode)
				{
					int max_count = !isMine ? Util_ServerValue.PVP.MaxMyObstacleCount : Util_ServerValue.PVP.MaxEnemyObstacleCount;
					
					int allOnlyBattlefieldCount = bf.GetAllDeployedObstacleCount(isCombat, !isMine);
					
					int otherObstacleSizeCount = fo_type.GetSizeCount();
					
					isButtonEnable = isButtonEnable && (allOnlyBattlefieldCount + otherObstacleSizeCount <= max_count);
				}
			}
			
			if(isButtonEnable)
			{
				SetNormalButton();
			}
			else
			{
				SetDisableButton();
			}
			
			if(fo_type != null)
			{
				// Each nonzero install cost becomes an "icon value" string, in the order gold,
				// fuel, supply, cash.
				List<string> costs = new List<string>();
				if(fo_type.install_coin > 0)
				{
					costs.Add("img_icon_gold " + fo_type.install_coin.ToString());
				}
				if(fo_type.install_fuel > 0)
				{
					costs.Add("img_icon_fuel " + fo_type.install_fuel.ToString());
				}
				if(fo_type.install_supply > 0)
				{
					costs.Add("img_icon_supply " + fo_type.install_supply.ToString());
				}
				if(fo_type.install_cash > 0)
				{
					costs.Add("img_icon_cash " + fo_type.install_cash.ToString());
				}
				
				if(costs.Count > 0)
				{
					// The four slots hold main icon, main value, sub icon and sub value, so only
					// the first two costs are shown; gold 100 and fuel 20 give
					// SetCostIcon("img_icon_gold", "100", "img_icon_fuel", "20"). With a single
					// cost the sub slots stay empty and one icon is shown.
					string[] costItems = new string[4] { string.Empty, string.Empty, string.Empty, string.Empty };
					int citemIndex = 0;
					for(int i = 0; i < costs.Count && citemIndex < costItems.Length; i++)
					{
						string[] costInfo = costs[i].Split(new char[] { ' ' });
						if(costInfo.Length < 2)
						{
							continue;
						}
						costItems[citemIndex++] = costInfo[0];
						costItems[citemIndex++] = costInfo[1];
					}
					
					SetCostIcon(costItems[0], costItems[1], costItems[2], costItems[3]);
				}
			}
		}
	}

	/// <summary>
	/// Pairs a sprite name with its display text for SetCostItems.
	/// </summary>
	public class CostItem
	{
		public string Icon;
		public string Value;
		public CostItem(string _icon, string _value)
		{
			Icon = _icon;
			Value = _value;
		}
	}
}
