/*
 * Runs a mystery box dialog. The player picks one of several boxes, or the only box is
 * preselected, then confirms. A single box is opened with a use-item request; several boxes send
 * an open-box request that carries the chosen slot. A state field moves from selection through
 * request, reveal animation and done. SetState runs the side effects of each state, and coroutines
 * move it on after timed effects. Server responses are kept and applied to the player's force and
 * rewards only when the dialog closes. In repeat modes, later reveals skip the long animation, and
 * a premium button can reopen or buy another box.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using static WarcloudApp;

/// <summary>
/// Needs ItemBoxes, the labels and the buttons wired in the inspector, and SetBoxItemID (plus
/// SetMode if wanted) called before Start runs Init.
/// </summary>
public class MysteryBoxDialog : MonoBehaviour {
	/// <summary>
	/// OpenOthers and OpenOthersDone are used only with more than one box; OpenDirect replaces
	/// OpenProgress for the second and later openings in repeat modes.
	/// </summary>
	enum State {
		None,

		BeforeOpen,		// 오픈 전 선택대기
		OpenRequest,
		OpenProgress,
		OpenDone,
		OpenFail,
		OpenOthers,
		OpenOthersDone,

		Close,
		OpenDirect
	}
	/// <summary>
	/// SetState returns early when asked for the current state, except BeforeOpen, which is
	/// re-entered to redraw the highlight.
	/// </summary>
	State state = State.None;

	/// <summary>
	/// -1 means no box is chosen, and the OK button stays disabled. Init sets 0 when there is only
	/// one box.
	/// </summary>
	int selectIndex = -1;

	/// <summary>
	/// One per box slot, wired in the inspector: the closed box icon, the result icon and label,
	/// and the click collider.
	/// </summary>
	[System.Serializable]
	public class ItemBox {
		public GameObject Panel;
		public UISprite Icon_Box;
		public UI.MixedSprite Icon_Result;
		public UILabel Label_Result;
		public Collider collider;

		[HideInInspector]
		public GameObject mBoxFX;

		public UITexture tileTexture;

		/// <summary>
		/// These flags record which child of Icon_Result is active; when both are false the result
		/// is drawn through tileTexture instead.
		/// </summary>
		public bool use_nsprite = true;

		public bool use_tsprite = true;

		/// <summary>
		/// Reads activeInHierarchy, so it only gives correct flags when called after a sprite has
		/// been set on Icon_Result.
		/// </summary>
		public void RefreshSprite() {
			use_nsprite = Icon_Result.nsprite.gameObject.activeInHierarchy;
			use_tsprite = Icon_Result.tsprite.gameObject.activeInHierarchy;
		}

		public void SetIconResultAlpha(float alpha) {
			if ( use_nsprite || use_tsprite) {
				Icon_Result.SetAlpha (0f);
			} else {
				// The tile texture is found lazily under the nsprite's parent, where ShowItemBox
				// places tile images, and is then cached.
				if(tileTexture == null)
					tileTexture = Icon_Result.nsprite.transform.parent.gameObject.GetComponentInChildren<UITexture>();

				if(tileTexture != null)
					tileTexture.alpha = alpha;
			}
		}
	}
	/// <summary>
	/// A length of exactly one switches the dialog to single-box mode (isSingleBox); OnSelect1 to
	/// OnSelect3 address indices 0 to 2.
	/// </summary>
	public ItemBox[] ItemBoxes = null;

	public UILocalize Local_Title;
	public UILabel Label_SelectOne;

	public GameObject Button_OK;
	public GameObject Button_PremiumBuy;
	public GameObject Button_OK_Group;
	public GameObject Button_OK_RightPos;
	public UILocalize Local_OK;

	public UILabel CountOrCash;
	public UISprite CashIcon;
	public UILabel PremiumLabel;

	public enum RepeatMode {
		None,
		OpenAgain,
		OpenAgainAndBuy
	}
	RepeatMode mMode = RepeatMode.None;

	/// <summary>
	/// Only one of these two is filled: mResultResponse by the use-item path, mResultResponseMulti
	/// by the multi-box path. CloseDialog applies whichever is set, checking the single one first.
	/// </summary>
	public UseItem.Response mResultResponse;
	public OpenMysteryBox.Response mResultResponseMulti;

	public Shader unitBoxShader;
	public Texture gradientTex;

	/// <summary>
	/// Captured once from the first box's label and used as the tween target after the result label
	/// pops in at 1.5 times its size.
	/// </summary>
	Vector3 orgResultLabelScale;
	GameObject mRequestFX;

	string mBoxItemID = null;
	bool mInit = false;
	/// <summary>
	/// Set when a request is sent, so repeated OK presses do nothing; only OnOpenAgain clears it.
	/// </summary>
	bool mRequested = false;
	string mResultUnitType = null;

	/// <summary>
	/// CO_ShowResult plays the three-second shake only when this is positive; OpenBox stamps it
	/// just before the request.
	/// </summary>
	float requestStartTime = 0f;

	/// <summary>
	/// Under a repeat mode the first OpenProgress plays the full reveal; after that, SetState turns
	/// every OpenProgress into OpenDirect.
	/// </summary>
	bool atFirst = true;

	/// <summary>
	/// Must be set before Start, since Init reads it for the title and BeforeOpen uses it to find
	/// the box sprite.
	/// </summary>
	public void SetBoxItemID(string itemID) {
		mBoxItemID = itemID;
	}

	public void SetMode(RepeatMode mode) {
		mMode = mode;
	}

	void Start() {
		Init ();
	}

	/// <summary>
	/// mInit makes this run once. BeforeOpen is entered only when boxes exist, so with none the
	/// dialog stays in State.None.
	/// </summary>
	void Init() {
		if (!mInit) {
			mInit = true;

			if (ItemBoxes != null && ItemBoxes.Length > 0) {
				orgResultLabelScale = ItemBoxes [0].Label_Result.transform.localScale;

				if (isSingleBox) {
					selectIndex = 0;
				}
				SetState (State.BeforeOpen);
			}

			if (!string.IsNullOrEmpty (mBoxItemID)) {
				JsonGameItemType jit;
				if (Mode.meta.gameItemTypes.TryGetValue(mBoxItemID, out jit)) {
					Local_Title.key = jit.name;
					Local_Title.Localize ();
				}
			}

			if (CountOrCash)
				UIHelper.SetActive (CountOrCash.gameObject, false);
			if (CashIcon)
				UIHelper.SetActive (CashIcon.gameObject, false);

			// Places the premium label at x 0; passing false to ResetPremiumLabel hides it instead
			// by moving it far off to the side.
			ResetPremiumLabel (true, 0f);
		}
	}

	/// <summary>
	/// Clears both effects; CO_ShowResultDirect calls it directly after a quick reveal.
	/// </summary>
	void OnDiable() {
		DestroyBoxFX ();
		DestroyRequestFX ();
	}

	void DestroyBoxFX() {
		for (int i = 0; i < ItemBoxes.Length; ++i) {
			var box = ItemBoxes [i];
			if (box.mBoxFX != null) {
				Destroy (box.mBoxFX);
				box.mBoxFX = null;
			}
		}
	}

	void DestroyRequestFX() {
		if (mRequestFX != null) {
			Destroy (mRequestFX);
			mRequestFX = null;
		}
	}

	/// <summary>
	/// The requested state may first be remapped; then the switch runs the entry work for the state
	/// that is finally set.
	/// </summary>
	void SetState(State _state) {
		// Example in a repeat mode: the first open arrives as OpenProgress, atFirst is true, so it
		// stays and atFirst becomes false. A reopen via OnOpenAgain then becomes OpenDirect.
		if( mMode == RepeatMode.OpenAgain || mMode == RepeatMode.OpenAgainAndBuy ) {
			if( _state == State.OpenProgress ) {
				if (!atFirst) {
					_state = State.OpenDirect;
				}
				atFirst = false;
			}
		}


		if (_state == state && _state != State.BeforeOpen)
			return;
		state = _state;

		switch (state) {
		case State.BeforeOpen:
			if (ItemBoxes != null) {
				// Old effects are destroyed first, so re-entering this state on a new selection
				// moves the highlight instead of stacking effects.
				DestroyBoxFX ();

				JsonGameItemType jit;
				// If the box item type is missing from the meta data, nothing is redrawn and the
				// OK button keeps its current state.
				if (Mode.meta.gameItemTypes.TryGetValue (mBoxItemID, out jit)) {
					for (int i = 0; i < ItemBoxes.Length; ++i) {
						ItemBox box = ItemBoxes [i];

						UIHelper.SetActive (box.Icon_Box.gameObject, true);
						box.Icon_Box.spriteName = jit.sprite;
						box.Icon_Box.MakePixelPerfect ();
						box.SetIconResultAlpha (0f);
						box.Icon_Result.SetActive (false);
						UIHelper.SetActive (box.Label_Result.gameObject, false);

						// The vertical offset depends on the box art: steel boxes keep their x and
						// sit at y 0, this one sprite sits at -7, and all others at -23.
						if (TypeUtil.isSteelBox (jit)) {
							Vector3 pos = box.Icon_Box.transform.localPosition;
							pos.y = 0f;
							box.Icon_Box.transform.localPosition = pos;
						} else if (jit.sprite == "unique-infantry-box") {
							box.Icon_Box.transform.localPosition = new Vector3 (0f, -7f, 0f);
						} else {
							box.Icon_Box.transform.localPosition = new Vector3 (0f, -23f, 0f);
						}

						// The selected box is drawn at full brightness with an effect; the others
						// are dimmed to 0.3 grey.
						if (i == selectIndex) {
							box.Icon_Box.alpha = 1f;
							box.Icon_Box.color = Color.white;
							box.mBoxFX = Util.AddFX (box.Panel, BC.FX.MysteryBox, Vector3.zero);
						} else {
							box.Icon_Box.color = new Color (0.3f, 0.3f, 0.3f, 1f);
						}
					}
					// OK becomes usable only once a box is chosen; a single box is already chosen
					// by Init.
					bool enable = selectIndex >= 0;
					UIHelper.EnableButton (Button_OK, enable);
					if (Button_PremiumBuy != null) {
						UIHelper.SetActive (Button_PremiumBuy, false);
					}
					Local_OK.key = "ButtonOpenBox";
					Local_OK.Localize ();

					if (Label_SelectOne != null) {
						// The "select one" hint appears only when there is a choice, that is, more
						// than one box.
						UIHelper.SetActive (Label_SelectOne.gameObject, (ItemBoxes.Length > 1));
					}
				}
			}
			break;
		case State.OpenRequest:
			// Turning off colliders stops box clicks while the request and reveal are running.
			for (int i = 0; i < ItemBoxes.Length; ++i) {
				ItemBox box = ItemBoxes [i];
				if (box.collider != null) {
					box.collider.enabled = false;
				}
			}

			if (Label_SelectOne != null) {
				UIHelper.SetActive (Label_SelectOne.gameObject, false);
			}

			UIHelper.EnableButton (Button_OK, false);
			break;

		case State.OpenProgress:
			DestroyBoxFX ();
			UIHelper.EnableButton (Button_OK, false);
			StartCoroutine (CO_ShowResult ());
			break;

		case State.OpenDirect:
			DestroyBoxFX ();
			UIHelper.EnableButton (Button_OK, false);
			StartCoroutine (CO_ShowResultDirect ());
			break;

		case State.OpenDone:
			if (ItemBoxes != null && selectIndex >= 0 && selectIndex < ItemBoxes.Length) {
				ItemBox box = ItemBoxes [selectIndex];

				SFXTable.Play (SFX.CONGRATULATION_2);

				// With one box the buttons appear now; with several, CO_ShowOpenOthers shows them
				// after the other boxes are revealed.
				if( isSingleBox ) {
					ShowButtonOK ();
					AnimateButtons ();
				}

				// Only the "deco-box" item reports a cash reward as a separate notification, and
				// only when the cash is above zero.
				if (mBoxItemID == "deco-box") {
					if (mResultResponse != null && mResultResponse.reward != null) {
						if (mResultResponse.reward.cash > 0) {
							string title = LangConf.GetText ("text_notification");
							string desc = string.Format (LangConf.GetText ("DecoBoxCashReward"), mResultResponse.reward.cash);
							Util.AddNotification (title, desc);
						}
					}
				}

				UIHelper.SetActive (box.Icon_Box.gameObject, false);
				UIHelper.SetActive (box.Label_Result.gameObject, true);
				// The label starts at 1.5 times its size and eases back to the original scale over
				// 0.3 seconds.
				box.Label_Result.transform.localScale = orgResultLabelScale * 1.5f;
				var ts = TweenScale.Begin (box.Label_Result.gameObject, 0.3f, orgResultLabelScale);
				ts.method = UITweener.Method.EaseInOut;
			}
			break;

		case State.OpenOthers:
			StartCoroutine (CO_ShowOpenOthers ());
			break;

		case State.OpenFail:
			break;
		}
	}

	/// <summary>
	/// Per-slot click handlers; each forwards a fixed index to OnSelect.
	/// </summary>
	void OnSelect1() {
		OnSelect (0);
	}

	void OnSelect2() {
		OnSelect (1);
	}

	void OnSelect3() {
		OnSelect (2);
	}

	/// <summary>
	/// Selection changes only while waiting in BeforeOpen and only for an index inside ItemBoxes.
	/// </summary>
	void OnSelect(int index) {
		if (state != State.BeforeOpen)
			return;

		if (index < 0 || index >= ItemBoxes.Length)
			return;

		selectIndex = index;
		SetState (State.BeforeOpen);
	}

	/// <summary>
	/// Enables OK and sets its text to "OK". The premium button is enabled only when the player's
	/// coin covers the product's coin cost. Example: cost 50 and coin 30 disable it. With no
	/// product found, the cost is 0 and it stays enabled.
	/// </summary>
	void ShowButtonOK() {
		UIHelper.EnableButton (Button_OK, true);

		if (Button_PremiumBuy != null) {
			int cost = 0;
			bool enable = true;
			JsonProductType jpt;
			if (TryGetProduct (mBoxItemID, out jpt)) {
				cost = jpt.coin ?? 0;
			}
			if (Mode.abs_me.force.coin < cost)
				enable = false;

			UIHelper.SetActive (Button_PremiumBuy, true);
			UIHelper.EnableButton (Button_PremiumBuy, enable);

			ResetPremiumLabel (true, 0f);
		}

		Local_OK.key = "ButtonOK";
		Local_OK.Localize ();
	}

	/// <summary>
	/// Only in repeat modes: hides the OK group and puts the premium button at the group's
	/// position. Its text is "open again" when the player still owns boxes of this type, and a buy
	/// prompt otherwise.
	/// </summary>
	void AnimateButtons() {
		if (mMode == RepeatMode.OpenAgain || mMode == RepeatMode.OpenAgainAndBuy) {
			if (Button_PremiumBuy == null) {
				return;
			}

			ResetPremiumLabel (true, 0f);

			UIHelper.SetActive (Button_OK_Group, false);

			int openCount = 0;
			int costCash = 0;
			int costCoin = 0;

			if (!string.IsNullOrEmpty (mBoxItemID)) {
				JsonGameItemType jgit;
				if (Mode.meta.gameItemTypes.TryGetValue (mBoxItemID, out jgit)) {
					JsonGameItem me_jgi;
					// openCount is the number of these boxes the player still holds after the
					// server updated the item count.
					if (Mode.abs_me.items.TryGetValue(jgit.id, out me_jgi)) {
						openCount = me_jgi.count;
					}
				}

				JsonProductType jpt;
				if (TryGetProduct (mBoxItemID, out jpt)) {
					costCash = jpt.cash ?? 0;
					costCoin = jpt.coin ?? 0;
				}
			}

			UILocalize loc = Button_PremiumBuy.GetComponentInChildren<UILocalize> ();
			loc.key = (0 < openCount) ? "open_box_again" : "text_cash_buy_ask_yes";
			loc.Localize ();
			Button_PremiumBuy.transform.localPosition = new Vector3(Button_OK_Group.transform.localPosition.x, Button_OK_Group.transform.localPosition.y, Button_OK_Group.transform.localPosition.z );

			// The buy prompt never appears in OpenAgain mode, and in OpenAgainAndBuy only when
			// cash covers costCash. Otherwise the plain OK group returns.
			if (loc.key == "text_cash_buy_ask_yes") {
				if (mMode == RepeatMode.OpenAgain) {
					UIHelper.SetActive (Button_PremiumBuy, false);
					UIHelper.SetActive (Button_OK_Group, true);
				} else if (Mode.abs_me.force.cash < costCash) {
					UIHelper.SetActive (Button_PremiumBuy, false);
					UIHelper.SetActive (Button_OK_Group, true);
				} else {
					// The price shows cash when there is any, else coin. Example: costCash 0 and
					// costCoin 100 give "100" with the gold icon.
					CountOrCash.text = string.Format ("" + ((0 < costCash) ? costCash : costCoin));
					CountOrCash.transform.localPosition = new Vector3 (25f, 0f, 0f);
					UIHelper.SetActive (CountOrCash.gameObject, true);
					CashIcon.spriteName = (0 < costCash) ? "img_icon_money" : "img_icon_gold";
					UIHelper.SetActive (CashIcon.gameObject, true);

					ResetPremiumLabel (false, 0f);
				}
			} else {
				// Example: three boxes left shows "(3)" with no currency icon, and the premium
				// label moves to x -20.
				CountOrCash.text = "(" + openCount + ")";
				CountOrCash.transform.localPosition = new Vector3 (40f, 0f, 0f);
				UIHelper.SetActive (CountOrCash.gameObject, true);
				UIHelper.SetActive (CashIcon.gameObject, false);
				ResetPremiumLabel (true, -20f);
			}

		} else {
			UIHelper.SetActive (Button_PremiumBuy, false);
			UIHelper.SetActive (Button_OK_Group, true);
		}
	}

	/// <summary>
	/// Does nothing if a request is already out or the player does not own the box. Boxes whose ID
	/// starts with "unique-" are refused with a message when leadership is already at its maximum.
	/// </summary>
	void OpenBox() {
		if (mRequested)
			return;
		
		string itemID = mBoxItemID;
		JsonGameItem jitem;
		if (!Mode.abs_me.items.TryGetValue (itemID, out jitem))
			return;

		bool uniqueBox = itemID.StartsWith ("unique-");
		if (uniqueBox) {
			if (Mode.abs_me.force.leadership >= Mode.abs_me.force.leadership_max) {
				SFXTable.Play(SFX.TOO_BAD_2);
				Helper.View.Modal.ShowSimpleConfirm ("text_dont_have_enough_leadership_max", null);
				return;
			}
		}
			
		// Set before sending, so a second OK press cannot send a duplicate request.
		mRequested = true;
			
		{
			SetState (State.OpenRequest);

			DestroyRequestFX ();

			if (selectIndex >= 0 && selectIndex < ItemBoxes.Length) {
				ItemBox box = ItemBoxes [selectIndex];
				mRequestFX = Util.AddFX (box.Panel, BC.FX.MysteryBoxRequest, Vector3.zero);
			}

			requestStartTime = Time.realtimeSinceStartup;

			// A single box is opened as a generic item use; several boxes go to the server
			// together with the chosen slot index.
			if (isSingleBox) {
				Request_UseItem (jitem);
			} else {
				Request_OpenMysteryBox (jitem);
			}
		}
	}

	/// <summary>
	/// Coin and cash are read before the call so ShowReward can cap the coin gain against the old
	/// balance. Each success step sits in its own try, so a bad count update does not block the
	/// reveal.
	/// </summary>
	void Request_UseItem(JsonGameItem jitem) {
		int oldCoin = Mode.abs_me.force.coin;
		int oldCash = Mode.abs_me.force.cash;

		UseItem req = new UseItem (jitem.id);
		Util.RPC_Send (req, new RPCHandlers (
			new Delegate.MyOKHandler(delegate(object hreq, RPCClient client) {
				var req2 = (UseItem)hreq;

				try {
					int count = req2.response.item.count;
					// A returned count of zero removes the box from the inventory; any other count
					// overwrites the held count.
					if (count == 0)
						Mode.Player.inventoryItems.Remove(jitem.id);
					else
						jitem.count = count;
				} catch(System.Exception e) {
					if(DebugHelper.enableLog) {
						Debug.LogWarning(e);
					}
				}

				try {
					mResultResponse = req2.response;

					ShowReward(req2.response.reward, oldCoin, oldCash);
					SetState (State.OpenProgress);
				} catch(System.Exception e) {
					if(DebugHelper.enableLog) {
						Debug.LogWarning(e);
					}
				}

				Util.CheckRewardCanMix(req2.response.reward);
			}),
			
			new Delegate.MyErrorHandler(delegate(object hreq, RPCClient client) {
				// OpenFail is set first because CloseDialog refuses to close while the state is
				// OpenRequest or OpenProgress.
				SetState (State.OpenFail);
				
				try {
					DestroyRequestFX();
				} catch(System.Exception e) {
					if(DebugHelper.enableLog) {
						Debug.LogWarning(e);
					}
				}
				
				try {
					CloseDialog();
				} catch(System.Exception e) {
					if(DebugHelper.enableLog) {
						Debug.LogWarning(e);
					}
				}
				
			})));
	}

	/// <summary>
	/// Same flow as Request_UseItem, but it sends selectIndex and stores the response in
	/// mResultResponseMulti.
	/// </summary>
	void Request_OpenMysteryBox(JsonGameItem jitem) {
		int oldCoin = Mode.abs_me.force.coin;
		int oldCash = Mode.abs_me.force.cash;

		OpenMysteryBox req = new OpenMysteryBox (jitem.id, selectIndex);
		Util.RPC_Send (req, new RPCHandlers (
			new Delegate.MyOKHandler(delegate(object hreq, RPCClient client) {
				var req2 = (OpenMysteryBox)hreq;

				try {
					int count = req2.response.item.count;
					if (count == 0)
						Mode.Player.inventoryItems.Remove(jitem.id);
					else
						jitem.count = count;
				} catch(System.Exception e) {
					if(DebugHelper.enableLog) {
						Debug.LogWarning(e);
					}
				}

				try {
					mResultResponseMulti = req2.response;

					ShowReward(req2.response.reward, oldCoin, oldCash);
					SetState (State.OpenProgress);
				} catch(System.Exception e) {
					if(DebugHelper.enableLog) {
						Debug.LogWarning(e);
					}
				}
			}),

			new Delegate.MyErrorHandler(delegate(object hreq, RPCClient client) {
				SetState (State.OpenFail);
				
				try {
					DestroyRequestFX();
				} catch(System.Exception e) {
					if(DebugHelper.enableLog) {
						Debug.LogWarning(e);
					}
				}
				
				try {
					CloseDialog();
				} catch(System.Exception e) {
					if(DebugHelper.enableLog) {
						Debug.LogWarning(e);
					}
				}
				
			})));
	}

	/// <summary>
	/// Example: Coin with 500 gives the localized coin text followed by " 500". A type not listed
	/// here gives an empty string.
	/// </summary>
	string GetRewardItemName(RewardValue type, int cost) {
		string name = string.Empty;
		if (type == RewardValue.Coin) {
			name = LangConf.GetText("text_item_coin") + " " + cost;
		} else if (type == RewardValue.Cash) {
			name = LangConf.GetText("text_item_cash") + " " + cost;
		} else if (type == RewardValue.Energy) {
			name = LangConf.GetText("text_item_energy") + " " + cost;
		} else if (type == RewardValue.Supply) {
			name = LangConf.GetText("text_item_supply") + " " + cost;
		} else if (type == RewardValue.Fuel) {
			name = LangConf.GetText("text_item_fuel") + " " + cost;
		}
		return name;
	}

	/// <summary>
	/// Order of precedence: the first granted item, else the first unlock, else the first positive
	/// amount in the order coin, cash, energy, supply, fuel. Only coin and cash are added as drop
	/// rewards here, which is why CloseDialog applies rewards as already dropped.
	/// </summary>
	void ShowReward(JsonRewardType reward, int oldCoin, int oldCash ) {
		if (ItemBoxes != null && selectIndex >= 0 && selectIndex < ItemBoxes.Length) {

			string itemName = string.Empty;
			string itemSprite = string.Empty;

			ItemBox box = ItemBoxes [selectIndex];

			if (reward.items != null && reward.items.Length > 0) {
				var item = reward.items [0];
				ShowItemBox (box, item);
				if (item.kind == "UniqueUnitType") {
					JsonUniqueUnitType jut;
					if (Mode.meta.uniqueUnitTypes.TryGetValue (item.id, out jut)) {
						mResultUnitType = jut.unit_type;
					}
				} else if (item.kind == "UnitType") {
					mResultUnitType = item.id;
				}
			} else if( reward.unlocks != null && reward.unlocks.Length > 0 ) {
				var jgt = reward.unlocks[0];
				ShowItemBox(box, jgt);
			} else {
				if (reward.coin > 0) {
					// The gain is capped at the coin maximum. Example: max 10000, old coin 9800
					// and reward 500 add 200, while the label still reads 500.
					var gainCoin = Mathf.Min (reward.coin, Util_ServerValue.GetCoinMax () - oldCoin);
					Util.AddDropReward (RewardValue.Coin, gainCoin);
					itemName = GetRewardItemName (RewardValue.Coin, reward.coin);
					itemSprite = UIHelper.GetCoinSprite (reward.coin);
				} else if (reward.cash > 0) {
					var gainCash = reward.cash;
					Util.AddDropReward (RewardValue.Cash, gainCash);
					itemName = GetRewardItemName (RewardValue.Cash, reward.cash);
					itemSprite = "cash-1";
				} else if (reward.energy > 0) {
					itemName = GetRewardItemName (RewardValue.Energy, reward.energy);
					itemSprite = UIHelper.GetEnergySprite (reward.energy);
				} else if (reward.supply > 0) {
					itemName = GetRewardItemName (RewardValue.Supply, reward.supply);
					itemSprite = UIHelper.GetSupplySprite (reward.supply);
				} else if (reward.fuel > 0) {
					itemName = GetRewardItemName (RewardValue.Fuel, reward.fuel);
					itemSprite = UIHelper.GetFuelSprite (reward.fuel);
				}
				SetResultSprite (box, itemName, itemSprite);
			}
		}
	}

	/// <summary>
	/// RefreshSprite must follow SetBuildingSprite so the use flags match the child that is now
	/// active.
	/// </summary>
	void SetResultSprite(ItemBox box, string itemName, string spriteName)
	{
		box.Icon_Result.SetBuildingSprite (spriteName);
		box.RefreshSprite ();
		box.Icon_Result.nsprite.MakePixelPerfect ();
		box.Label_Result.text = itemName;
	}

	void Update() {

	}

	/// <summary>
	/// From BeforeOpen it starts the request. It closes only once the reveal is finished: OpenDone
	/// for one box, OpenOthersDone for several.
	/// </summary>
	void OnOK() {
		if (state == State.BeforeOpen) {
			OpenBox ();
		} else if ( 
			(isSingleBox && state == State.OpenDone)
			|| (!isSingleBox && state == State.OpenOthersDone)
		) {
			ShowAddUnitNotification ();
			CloseDialog ();
		}
	}

	/// <summary>
	/// Only unit rewards set mResultUnitType, so other rewards show no inventory notice.
	/// </summary>
	void ShowAddUnitNotification() {
		JsonUnitType jut;
		if (!string.IsNullOrEmpty (mResultUnitType) && Mode.meta.unitTypes.TryGetValue (mResultUnitType, out jut)) {
			Util.AddUnitToInventoryNotification (jut);
			Util.Twinkle (ObjectType.Button, "inventory");
		}
	}

	/// <summary>
	/// Ignored while the request or reveal runs. Leaving a multi-box dialog before opening asks for
	/// confirmation first.
	/// </summary>
	void ClickCloseDialog() {
		if (state == State.OpenRequest || state == State.OpenProgress)
			return;

		if (!isSingleBox && state == State.BeforeOpen) {
			Helper.View.Modal.ShowSimpleAsk ("text_mystery_box_select_warning", "mystery-box", "mystery-box",
				delegate {
					CloseDialog ();
				}, delegate {
				});
			
		} else {
			CloseDialog ();
		}
	}

	/// <summary>
	/// Stored force and reward are applied here rather than on the server reply. The reward uses
	/// AlreadyAddDropped because ShowReward already added coin and cash as drops.
	/// </summary>
	void CloseDialog() {
		if (state == State.OpenRequest || state == State.OpenProgress)
			return;
		try {
			if (WarcloudApp.BC != null && WarcloudApp.BC.UI != null && WarcloudApp.BC.UI.Menu != null) { 
				if (mResultResponse != null) {
					Helper.Net.update_force (mResultResponse.force);
					Helper.Net.update_reward (mResultResponse.reward, BC.UI.Menu, Helper.Net.RewardApply.AlreadyAddDropped);
				} else if (mResultResponseMulti != null) {
					Helper.Net.update_force (mResultResponseMulti.force);
					Helper.Net.update_reward (mResultResponseMulti.reward, BC.UI.Menu, Helper.Net.RewardApply.AlreadyAddDropped);
				}
			}
			Destroy(gameObject);
		} catch(System.Exception e) {
			if(DebugHelper.enableLog) {
				Debug.LogWarning(e);
			}
		}
	}

	bool isSingleBox {
		get {
			return (ItemBoxes != null && ItemBoxes.Length == 1);
		}
	}

	/// <summary>
	/// Sequence: decide whether the box is "steel", shake for three seconds, burst, fade the box
	/// out, fade the result in over 1.5 seconds, drop the request effect, wait 0.5 seconds, then
	/// OpenDone, plus OpenOthers for several boxes.
	/// </summary>
	IEnumerator CO_ShowResult() {
		bool isSteelBox = false;
		ItemBox selectedBox = null;
		if (selectIndex >= 0 && selectIndex < ItemBoxes.Length) {
			selectedBox = ItemBoxes [selectIndex];
		}

		JsonGameItemType jit;
		if (Mode.meta.gameItemTypes.TryGetValue (mBoxItemID, out jit)) {
			// The box counts as steel if its type says so, or if the multi-box response shows a
			// unit in the chosen slot.
			isSteelBox |= TypeUtil.isSteelBox (jit);
		}

		if (mResultResponseMulti != null) {
			if (mResultResponseMulti.boxes != null && selectIndex < mResultResponseMulti.boxes.Length) {
				var itemKind = mResultResponseMulti.boxes [selectIndex].kind;
				isSteelBox |= itemKind == "UnitType" || itemKind == "UniqueUnitType";
			}
		}

		if (requestStartTime > 0f) {
			float requestEffectDelay = 3f;
			float elapsedTime = 0f;

			float extendY = 0f;
			Vector3 originalScale = Vector3.one;
			Vector3 originalPos = Vector3.zero;

			if (selectIndex >= 0 && selectIndex < ItemBoxes.Length) {
				originalScale = selectedBox.Icon_Box.transform.localScale;
				originalPos = selectedBox.Icon_Box.transform.localPosition;
				extendY = selectedBox.Icon_Box.GetAtlasSprite ().outer.height * 0.5f;
			}

			while (elapsedTime < requestEffectDelay) {
				elapsedTime += Time.deltaTime;

				if (selectedBox != null) {
					if (isSteelBox) {
						// Scale is 1 + 0.1·sin(tt²), so the wobble speeds up over time. Example:
						// at 1 second tt is 3, sin 9 ≈ 0.41 and the scale ≈ 1.041. The y shift of
						// extendY·(scale−1) then moves the icon up by about 2 when extendY is 50.
						float tt = elapsedTime * 3f;
						float scaleX = 1f + Mathf.Sin (tt * tt) * 0.1f;
						Vector3 newPos = originalPos;
						newPos.y -= extendY - extendY * scaleX;

						selectedBox.Icon_Box.transform.localScale = originalScale * scaleX;
						selectedBox.Icon_Box.transform.localPosition = newPos;
					}
				}

				yield return null;
			}
		}

		// Steel boxes drop the request effect at the burst; other boxes keep it until the result
		// has faded in.
		if (selectedBox != null) {
			if (isSteelBox) {
				DestroyRequestFX ();
				Util.AddFX (selectedBox.Panel, BC.FX.MysteryBoxExplode, Vector3.zero);
			} else {
				Util.AddFX (selectedBox.Panel, BC.FX.MysteryBoxOpen, Vector3.zero);
			}

			selectedBox.Icon_Box.alpha = 1f;
			var ta = TweenAlpha.Begin (selectedBox.Icon_Box.gameObject, 0.2f, 0f);
			ta.method = UITweener.Method.EaseInOut;
		}

		float delay = 1.5f;
		SFXTable.Play (SFX.CONGRATULATION_1);

		if (ItemBoxes != null && selectIndex >= 0 && selectIndex < ItemBoxes.Length) {
			ItemBox box = ItemBoxes [selectIndex];

			UIHelper.SetActive (box.Label_Result.gameObject, false);

			// The element faded in follows the RefreshSprite flags: nsprite, else tsprite, else
			// the tile texture.
			if (box.use_nsprite) {
				UIHelper.SetActive (box.Icon_Result.nsprite.gameObject, true);
				box.SetIconResultAlpha (0f);
				var ta = TweenAlpha.Begin (box.Icon_Result.nsprite.gameObject, delay, 1.0f);
				ta.method = UITweener.Method.EaseInOut;
			} else if (box.use_tsprite) {
				UIHelper.SetActive (box.Icon_Result.tsprite.gameObject, true);
				box.SetIconResultAlpha (0f);
				TKTweenAlpha ta = TKTweenAlpha.Begin (box.Icon_Result.tsprite.gameObject, delay, 1.0f);
			} else if (box.tileTexture != null) {
				UIHelper.SetActive (box.tileTexture.gameObject, true);
				box.SetIconResultAlpha (0f);
				var ta = TweenAlpha.Begin (box.tileTexture.gameObject, delay, 1.0f);
				ta.method = UITweener.Method.EaseInOut;
			}
		}

		yield return new WaitForSeconds (delay);

		if (!isSteelBox) {
			DestroyRequestFX ();
		}

		yield return new WaitForSeconds (0.5f);

		SetState (State.OpenDone);
		if( !isSingleBox ) {
			SetState (State.OpenOthers);
		}

		if (isSingleBox) {
			AfterShow ();
		}
	}

	/// <summary>
	/// Shortened reveal for repeat openings: no shake, a 0.1 second fade, then the same state
	/// steps, followed by clearing all effects.
	/// </summary>
	IEnumerator CO_ShowResultDirect() {
		bool isSteelBox = false;
		ItemBox selectedBox = null;
		if (selectIndex >= 0 && selectIndex < ItemBoxes.Length) {
			selectedBox = ItemBoxes [selectIndex];
		}

		JsonGameItemType jit;
		if (Mode.meta.gameItemTypes.TryGetValue (mBoxItemID, out jit)) {
			isSteelBox |= TypeUtil.isSteelBox (jit);
		}

		if (mResultResponseMulti != null) {
			if (mResultResponseMulti.boxes != null && selectIndex < mResultResponseMulti.boxes.Length) {
				var itemKind = mResultResponseMulti.boxes [selectIndex].kind;
				isSteelBox |= itemKind == "UnitType" || itemKind == "UniqueUnitType";
			}
		}

		float delay = 0.1f;

		if (ItemBoxes != null && selectIndex >= 0 && selectIndex < ItemBoxes.Length) {
			ItemBox box = ItemBoxes [selectIndex];

			UIHelper.SetActive (box.Label_Result.gameObject, false);

			if (box.use_nsprite) {
				UIHelper.SetActive (box.Icon_Result.nsprite.gameObject, true);
				box.SetIconResultAlpha (0f);
				var ta = TweenAlpha.Begin (box.Icon_Result.nsprite.gameObject, delay, 1.0f);
				ta.method = UITweener.Method.EaseInOut;
			} else if (box.use_tsprite) {
				UIHelper.SetActive (box.Icon_Result.tsprite.gameObject, true);
				box.SetIconResultAlpha (0f);
				var ta = TKTweenAlpha.Begin (box.Icon_Result.tsprite.gameObject, delay, 1.0f);
			} else if (box.tileTexture != null) {
				UIHelper.SetActive (box.tileTexture.gameObject, true);
				box.SetIconResultAlpha (0f);
				var ta = TweenAlpha.Begin (box.tileTexture.gameObject, delay, 1.0f);
				ta.method = UITweener.Method.EaseInOut;
			}
		}

		yield return new WaitForSeconds (delay);

		if (!isSteelBox) {
			DestroyRequestFX ();
		}

		SetState (State.OpenDone);
		if( !isSingleBox ) {
			SetState (State.OpenOthers);
		}

		OnDiable ();


		if (isSingleBox) {
			AfterShow ();
		}
	}

	/// <summary>
	/// Keeps the premium and OK buttons as AnimateButtons left them when the box item type or a
	/// product for it is known. Otherwise it falls back to the plain OK group.
	/// </summary>
	void AfterShow() {
		Util.RefreshAllDialogs();

		if (Mode.meta.gameItemTypes.ContainsKey (mBoxItemID)) {
			return;
		}
		JsonProductType jpt;
		if (TryGetProduct (mBoxItemID, out jpt)) {
			return;
		}
		UIHelper.SetActive (Button_PremiumBuy, false);
		UIHelper.SetActive (Button_OK_Group, true);
	}

	/// <summary>
	/// Waits 1 second, then reveals each unchosen slot's contents from mResultResponseMulti in grey
	/// while its box fades out over 1.5 seconds. It holds for 2.3 seconds more, fades those results
	/// out over 0.5 seconds, then shows the buttons.
	/// </summary>
	IEnumerator CO_ShowOpenOthers() {
		float waitDelay = 1.0f;
		yield return new WaitForSeconds (waitDelay);

		float delay = 1.5f;

		for (int i = 0; i < ItemBoxes.Length; ++i) {
			if (i != selectIndex) {
				ItemBox box = ItemBoxes [i];

				UIHelper.SetActive (box.Label_Result.gameObject, false);

				if (box.use_nsprite) {
					UIHelper.SetActive (box.Icon_Result.nsprite.gameObject, true);
					box.SetIconResultAlpha (0f);
					var taResult = TweenAlpha.Begin (box.Icon_Result.nsprite.gameObject, delay, 1.0f);
					taResult.method = UITweener.Method.EaseInOut;
				} else if (box.use_tsprite) {
					UIHelper.SetActive (box.Icon_Result.tsprite.gameObject, true);
					box.SetIconResultAlpha (0f);
					var ta = TKTweenAlpha.Begin (box.Icon_Result.tsprite.gameObject, delay, 1.0f);
				} else if (box.tileTexture != null) {
					UIHelper.SetActive (box.tileTexture.gameObject, true);
					box.SetIconResultAlpha (0f);
					var ta = TweenAlpha.Begin (box.tileTexture.gameObject, delay, 1.0f);
					ta.method = UITweener.Method.EaseInOut;
				}

				if (mResultResponseMulti.boxes != null && i < mResultResponseMulti.boxes.Length) {
					ShowItemBox (box, mResultResponseMulti.boxes[i]);
					if (box.use_nsprite) {
						// The alpha is saved and restored because assigning a grey color would
						// overwrite the alpha the running fade-in is animating.
						float alpha = box.Icon_Result.nsprite.alpha;
						box.Icon_Result.nsprite.color = Color.gray;
						box.Icon_Result.nsprite.alpha = alpha;
					} else if (box.use_tsprite) {
						float alpha = box.Icon_Result.tsprite.color.a;
						Color col = Color.gray;
						col.a = alpha;
						box.Icon_Result.tsprite.color = col;
					}
					UIHelper.SetActive (box.Label_Result.gameObject, true);
					box.Label_Result.color = Color.gray;
				}

				box.Icon_Box.alpha = 1f;
				var ta2 = TweenAlpha.Begin (box.Icon_Box.gameObject, delay, 0f);
				ta2.method = UITweener.Method.EaseInOut;
			}
		}

		yield return new WaitForSeconds (delay);

		yield return new WaitForSeconds (0.8f);

		float hideDelay = 0.5f;

		for (int i = 0; i < ItemBoxes.Length; ++i) {
			if (i != selectIndex) {
				ItemBox box = ItemBoxes [i];

				var taLabel = TweenAlpha.Begin (box.Label_Result.gameObject, hideDelay, 0f);
				taLabel.method = UITweener.Method.EaseInOut;

				var taResult = TweenAlpha.Begin (box.Icon_Result.nsprite.gameObject, hideDelay, 0f);
				taResult.method = UITweener.Method.EaseInOut;
			}
		}

		ShowButtonOK ();
		AnimateButtons ();

		SetState (State.OpenOthersDone);
	}

	/// <summary>
	/// Game items named as coin, cash, energy, supply or fuel are labeled with the amount parsed
	/// from arg. Other game items use their name, with " x N" when the count is above 1.
	/// </summary>
	void ShowItemBox(ItemBox box, JsonGenericItem item) {
		if (item.kind == "GameItemType") {
			JsonGameItemType jit;
			if (Mode.meta.gameItemTypes.TryGetValue (item.id, out jit)) {
				box.Icon_Result.SetBuildingSprite (jit.sprite);
				box.Icon_Result.nsprite.MakePixelPerfect ();
				box.RefreshSprite ();

				string name = string.Empty;
				if (jit.category == "coin") {
					// int.Parse throws if arg is not numeric, and the label is then never set.
					name = GetRewardItemName(RewardValue.Coin, int.Parse(jit.arg));
				} else if (jit.category == "cash") {
					name = GetRewardItemName(RewardValue.Cash, int.Parse(jit.arg));
				} else if (jit.category == "energy") {
					name = GetRewardItemName(RewardValue.Energy, int.Parse(jit.arg));
				} else if (jit.category == "supply") {
					name = GetRewardItemName(RewardValue.Supply, int.Parse(jit.arg));
				} else if (jit.category == "fuel") {
					name = GetRewardItemName(RewardValue.Fuel, int.Parse(jit.arg));
				} else {
					name = jit.name;
					if (item.count > 1)
						name = name + " x " + item.count;
				}

				box.Label_Result.text = name;
			}
		} else if (item.kind == "UnitType" || item.kind == "UniqueUnitType") {
			string unitName = string.Empty;
			string unitTypeID = item.id;
			int unitLevel = 1;
			bool isUnique = (item.kind == "UniqueUnitType");

			JsonUniqueUnitType jut;
			if(isUnique && Mode.meta.uniqueUnitTypes.TryGetValue(item.id, out jut)) {
				unitTypeID = jut.unit_type;
				unitName = jut.name;
				// A unique unit's level is its medal count plus one. Example: two medals give
				// level 3.
				unitLevel = (jut.medals == null ? 0 : jut.medals.Length) + 1;
			}

			JsonUnitType jst;
			if (Mode.meta.unitTypes.TryGetValue (unitTypeID, out jst)) {
				if(!isUnique) {
					try {
						// A regular unit takes its level from arg; if parsing fails, the level
						// stays at 1.
						unitLevel = int.Parse(item.arg);
					} catch (System.Exception) {}
					unitName = jst.name;
				}

				string name = string.Format(LangConf.GetText("text_unit_name_level_mystery_box"), unitName, unitLevel);

				box.Icon_Result.SetUnitSprite (jst.id);

				box.Icon_Result.nsprite.MakePixelPerfect ();

				// The unique-unit tint replaces the color but keeps the current alpha, so fades
				// already in progress are not reset.
				if (isUnique) {
					Color orgColor = box.Icon_Result.color;
					Color newColor = Util.ColorUniqueUnit;
					newColor.a = orgColor.a;
					box.Icon_Result.color = newColor;
				}
					
				box.Label_Result.text = name;
			}
		}
	}

	/// <summary>
	/// Decoration unlocks: a fence shows its base building's sprite. A tile adds a tile image under
	/// the result icon and hides the mixed sprite, so both use flags turn false and tileTexture is
	/// used.
	/// </summary>
	void ShowItemBox(ItemBox box, JsonGenericType type) {
		if (type.kind == "DecorationType") {
			JsonDecorationType jdt;
			if (Mode.meta.decorationTypes.TryGetValue (type.id, out jdt)) {
				if (jdt.isFence) {
					JsonBuildingType jbt = jdt.base_building_type;
					if (jbt != null) {
						box.Icon_Result.SetBuildingSprite (jbt.sprite);
						box.RefreshSprite ();
						box.SetIconResultAlpha (0f);
					}
				} else if (jdt.isTile) {
					GameObject parentObj = box.Icon_Result.nsprite.transform.parent.gameObject;
					GameObject prefab = BC.UI.DialogColumnTileImageMysteryBoxPrefab;
					UIHelper.AddBasecampTileImage (parentObj, prefab, jdt.id);
					box.Icon_Result.SetActive (false);
					box.RefreshSprite ();
					box.SetIconResultAlpha (0f);
				}

				box.Label_Result.text = jdt.name;
			}
		}
	}

	/// <summary>
	/// Returns to BeforeOpen with the same selectIndex, clears mRequested, then calls OnOK, which
	/// sends the next request at once. In repeat modes that reveal becomes OpenDirect.
	/// </summary>
	void OnOpenAgain() {
		SetState (State.BeforeOpen);
		mRequested = false;

		Local_OK.key = "ButtonOK";
		Local_OK.Localize ();
		
		OnOK ();
	}

	/// <summary>
	/// Ignored before the first opening. In the basecamp, "open again" reopens directly. Otherwise
	/// the product is bought and the box reopened on success. Outside the basecamp, only a finished
	/// multi-box dialog reacts.
	/// </summary>
	void OnBuyPremium() {
		if (state == State.BeforeOpen)
			return;

		if (CountOrCash)
			UIHelper.SetActive (CountOrCash.gameObject, false);
		if (CashIcon)
			UIHelper.SetActive (CashIcon.gameObject, false);

		if (WarcloudApp.Main.Script.isBasecamp) {
			UILocalize loc = Button_PremiumBuy.GetComponentInChildren<UILocalize> ();
			if (loc.key == "open_box_again") {
				OnOpenAgain ();
				return;
			}

			JsonProductType jpt;
			if (TryGetProduct (mBoxItemID, out jpt)) {
				// Only the cash price is checked here before the buy request is sent.
				if (jpt.cash != null && Mode.abs_me.force.cash < jpt.cash) {
					Helper.View.Modal.ShowSimpleAsk("no cash", "cash-1", "cash");
					return;
				}

				Util.ShowLoadingWait (true);
				BuyProduct req = new BuyProduct (jpt.id, 1, 0);
				req._target = jpt;

				Util.RPC_Send (req, new RPCHandlers (
				new Delegate.MyOKHandler (delegate (object hreq, RPCClient client) {
						var req2 = (BuyProduct)hreq;

						Util.ShowLoadingWait (false);

						Helper.Net.update_force (req2.response.force);

						var title = LangConf.GetText("text_notification_buy");
						var desc = string.Empty;
						bool isMapItem = false;

						if (UI._BuyProduct.ApplyCheck(req2.response.events)) {
							isMapItem = true;
						}

						desc = string.Format(LangConf.GetText("text_notification_buy_desc"), jpt.name);
						Util.AddNotification (title, desc);
						if(DebugHelper.enableLog)
							Debug.Log ("BuyProduct OK");

						OnOpenAgain ();

						FenrevioModule.CheckBuyProduct(req2.productID);
					}),

					new Delegate.MyErrorHandler (delegate (object hreq, RPCClient client) {
						Util.ShowLoadingWait (false);
					})));
			} else if (isSingleBox && state == State.OpenDone || !isSingleBox && state == State.OpenOthersDone) {
				ShowAddUnitNotification ();
				PopupShopDialog ();
			} else {
				ClickCloseDialog ();
			}
		} else {
			if (!isSingleBox && state == State.OpenOthersDone) {
				PopupShopDialogAtBasecamp (0);
			}
		}
	}

	void PopupShopDialog() {
		PopupShopDialog (0);
	}

	/// <summary>
	/// All dialogs are closed before the shop opens; this dialog is then closed, and its stored
	/// reward is applied.
	/// </summary>
	void PopupShopDialog(int category) {
		Util.CloseAllDialog();
		Util.PopupShopDialog (category);

		CloseDialog ();
	}

	/// <summary>
	/// Stores the shop category in ContentsValue and closes this dialog, without opening the shop
	/// here.
	/// </summary>
	void PopupShopDialogAtBasecamp(int category) {
		ContentsValue.popupShopDialogCategory = category;
		CloseDialog ();
	}

	/// <summary>
	/// Returns the first product, in the dictionary's enumeration order, that has a positive cash
	/// or coin price and contains exactly one of this item. A null price compares as not greater
	/// than 0.
	/// </summary>
	bool TryGetProduct(string id, out JsonProductType product) {
		product = null;

		foreach (var jpt in Mode.meta.productTypes.Values) {
			foreach (var item in jpt.items) {
				if (item.id == id) {
					if (jpt.cash > 0 || jpt.coin > 0) {
						if (item.count == 1) {
							product = jpt;
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Hiding moves the label to x 100000, far outside the view, instead of deactivating it.
	/// </summary>
	void ResetPremiumLabel(bool active, float xpos) {
		if (active) {
			PremiumLabel.transform.localPosition = new Vector3 (xpos, 0, 0);
		} else {
			PremiumLabel.transform.localPosition = new Vector3 (100000, 0, 0);
		}
	}
}
