/*
 * Runs a dialog where the player picks one of several server-offered medals for a unit from a
 * slot-machine-style rolling list, or buys a fixed-bonus medal from a shop tab. A State machine
 * drives the rolling tab: Begin and ShuffleOnBegin start a roll, HideCover reveals the list,
 * Select waits for input, Shuffle re-rolls after a paid refresh, and SelectOK locks the panel
 * while an award is sent. ShuffleOnBegin reads ju_, so Refresh(Unit) must supply the unit before
 * Start runs. Server requests are serialised through reqState and the per-unit requestIDs list,
 * and their results reach eventReceiver through SendMessage. A fever gauge gains points from each
 * ordinary refresh and can be spent on a longer fever refresh.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class _unit_bonus_select_panel : UI.GameObjectTooltipBase
{
	/// <summary>
	/// Scales both timed rolling phases in CO_Shuffle; for example a 2.0 s full-speed phase lasts
	/// 2.0 × 0.6 = 1.2 s.
	/// </summary>
	private const float globalSpeedModifier = 0.6f;

	[Serializable]
	public class category_tab
	{
		public GameObject Button;
		public UILabel Label;
		public UISlicedSprite BG;
	}

	[Serializable]
	public class buy_info
	{
		public GameObject Panel_BuyInfo;
		public UISprite Icon_Item;
		public UILabel Label_Item;
		public UISprite Mark_DontHave;
	}

	/// <summary>
	/// Inspector-bound widgets for the fever gauge, its refresh button and the panel that slides
	/// between the Trans_Close and Trans_Open positions.
	/// </summary>
	[Serializable]
	public class fever_info
	{
		public GameObject Panel_FeverGauge;
		public UISlider Slider_Fever;
		public UISprite Sprite_Gauge;
		public UILabel Label_Gold;
		public GameObject Button_Refresh;
		public UILabel Label_Change;
		public GameObject Panel_Slide;
		public GameObject Trans_Close;
		public GameObject Trans_Open;
		public GameObject Pos_GaugeLeft;
		public GameObject Pos_GaugeRight;
		public GameObject[] GaugeMeters;
		public UISprite[] Sprite_Lights;
		/// <summary>
		/// Holds the target value of Slider_Fever so UpdateFeverSlider can animate only when the
		/// value actually changes.
		/// </summary>
		[HideInInspector] public SLIDERCHECK feverSliderValue = new SLIDERCHECK();
		/// <summary>
		/// Places a threshold marker by linear interpolation between the left and right pivot x
		/// positions, keeping its y and z. Ratio 0 lands on the left pivot and 0.5 on the midpoint.
		/// An index outside GaugeMeters is ignored.
		/// </summary>
		public void SetGaugeMeterPosRatio(int index, float ratio)
		{
			if ( 0 <= index && index < GaugeMeters.Length )
			{
				var posLeft = Pos_GaugeLeft.transform.localPosition;
				var posRight = Pos_GaugeRight.transform.localPosition;
				var pos = GaugeMeters[index].transform.localPosition;
				GaugeMeters[index].transform.localPosition = new Vector3(posLeft.x + (posRight.x - posLeft.x) * ratio, pos.y, pos.z);
			}
		}
	}

	public UILabel Label_Title;
	public UILabel Label_Gold;
	public UILabel Label_Refresh;
	public UILocalize Local_OK;

	public GameObject Button_OK;
	public GameObject Button_Refresh;

	public UISprite BG_ButtonRefresh;

	public UISlicedSprite Cover;
	/// <summary>
	/// Captured once in Init. Begin restores the cover to it, and ShowCover tweens back to it from
	/// a y scale of 1.
	/// </summary>
	public Vector3 orgCoverScale;

	public GameObject Panel_RefreshInfo;

	public category_tab[] CategoryTabs;
	
	public UIGrid Grid_Shop;
	public UISprite Sprite_ShopSelect;

	public GameObject Prefab_MedalButton;

	public buy_info BuyInfo;

	public UISprite Sprite_RollingOutline;

	public GameObject Panel_ShopClosed;
	public UILabel Label_ShopClosed;

	public GameObject Panel_Fever;
	public fever_info Fever;

	// stretchable
	public GameObject Panel_Buttons;
	public GameObject pivotLeftTop;
	public GameObject pivotRightBottom;
	public GameObject pivotButtonPanelCenter;
	public GameObject stretchedView;
	public UIGrid grid;
	/// <summary>
	/// Panel clip range captured once in Init, so every stretch is scaled from the same base and
	/// repeated stretches do not compound.
	/// </summary>
	Vector4 orgClipRange;

	private bool applyStretch = true;
	
	public _unit_bonus_select_button[] selectButtons;

	/// <summary>
	/// Duration in seconds of both cover scale tweens; CO_HideCover moves to Select 0.4 s before
	/// its tween ends.
	/// </summary>
	public float coverSlidingTime = 1.5f;

	public float rollingMaxVelocity = 300.0f;
	public float rollingMinVelocity = 60.0f;
	public float rollingSlowDownAcc = 120.0f;
	public float buttonHeight = 60.0f;

	public float rollingFullSpeedTime = 2.0f;
	public float rollingSlowDownTime = 1.2f;
	/// <summary>
	/// Subtracted from the two rolling durations after each successful medal reply, with the Min
	/// values as the floor. For example the full-speed time goes 2.0, 1.67, 1.34, 1.01, then stays
	/// at 1.0.
	/// </summary>
	float rollingFullSpeedTimeSub = 0.33f;
	float rollingSlowDownTimeSub = 0.25f;
	float rollingFullSpeedTimeMin = 1.0f;
	float rollingSlowDownTimeMin = 1.0f;

	/// <summary>
	/// Number of server medals that CO_Shuffle must place on buttons before the roll can stop;
	/// serverMedalData holds three entries.
	/// </summary>
	public int serverDataTotalCount = 3;

	public bool serverDataReceived = false;

	string[] serverMedalData = new string[3];
	/// <summary>
	/// Ids of units whose medal request is still in flight, so a second request for the same unit
	/// is dropped.
	/// </summary>
	System.Collections.Generic.List<int> requestIDs = new System.Collections.Generic.List<int>();

	/// <summary>
	/// Gauge sprite chosen by fever level minus one, clamped to this array.
	/// </summary>
	string[] gaugeSprite = new string[3]
	{
		"gauge_unit_HP_large",
		"gauge_unit_HP_large_yellow",
		"gauge_unit_HP_large_red",
	};

	[HideInInspector]
	public GameObject eventReceiver;

	/// <summary>
	/// Current unit data, set by Refresh; its next_medals holds the medals offered now.
	/// </summary>
	JsonUnit ju_;

	/// <summary>
	/// True while the current refresh was started from the fever button. Such a refresh rolls
	/// longer, sends the spent points and adds no new points.
	/// </summary>
	bool mUseFever;

	enum State
	{
		Begin,
		ShuffleOnBegin,
		HideCover,
		Select,
		Shuffle,
		ShowCover,
		CoverBlink,
		SelectOK,
	}
	
	enum RequestState
	{
		None,
		Refresh,
		Award,
	}

	enum Tab
	{
		Rolling,
		Shop,
		Max,
	}

	Tab curTab = Tab.Max;

	public int MaxMedalButton = 9;
	string mSelectShopMedalID = string.Empty;

	/// <summary>
	/// Closing is allowed only with no request pending, while the player is choosing or after the
	/// award was sent.
	/// </summary>
	public bool enableClose
	{
		get
		{
			return reqState == RequestState.None && (state == State.Select || state == State.SelectOK);
		}
	}
	public bool enableChangeTab
	{
		get
		{
			return reqState == RequestState.None && state == State.Select;
		}
	}

	/// <summary>
	/// Fever needs the content flag, the server config (default true) and a force level at least
	/// the server's fever level.
	/// </summary>
	bool enable_fever
	{
		get
		{
			if (!ContentsConfig.enable_unit_bonus_fever)
				return false;
			return Util_ServerValue.IsEnableConfig("enable_unit_medal_refresh_fever", true) && 
				!(Mode.abs_me.force.level < Util_ServerValue.GetEnableFeverLevel());
		}
	}

	/// <summary>
	/// Points needed for fever level 1; below this OnRefreshFever does nothing and the fever panel
	/// stays hidden.
	/// </summary>
	int MinFeverPoint
	{
		get { return Util_ServerValue.GetFeverPoint(1); }
	}
	int MaxFeverPoint
	{
		get { return Util_ServerValue.MaxFeverPoint; }
	}

	State state;
	RequestState reqState;

	/// <summary>
	/// Begin resets the visuals first, then ShuffleOnBegin starts rolling at once, using cached
	/// medals or requesting new ones.
	/// </summary>
	void Start()
	{
		Init();
		SetState(State.Begin);
		SetState(State.ShuffleOnBegin);
	}

	bool mInit = false;
	int mFeverPoint;
	int mRequestFeverPoint = 0;
	bool mFeverEnabled;
	/// <summary>
	/// The body runs only once; later enables go through OnEnable instead. Because state still
	/// holds its default Begin, Select(null) passes its guard and clears every selection.
	/// </summary>
	void Init()
	{
		if ( !mInit )
		{
			mInit = true;
			SelectTab(Tab.Rolling);
			orgCoverScale = Cover.transform.localScale;
			Select(null);

			for (int i = 0; i < selectButtons.Length; ++i)
				selectButtons[i].Owner = this.gameObject;

			Label_Title.text = LangConf.GetText("text_unit_bonus_select_title");
			Fever.Slider_Fever.sliderValue = 0;
			Fever.feverSliderValue.slider = Fever.Slider_Fever;

			// Places markers at the level 1 and level 2 thresholds as fractions of the maximum;
			// for example 30 and 60 of 100 put them at 30% and 60% of the gauge width.
			var feverNeed1 = Util_ServerValue.GetFeverPoint(1);
			var feverNeed2 = Util_ServerValue.GetFeverPoint(2);
			var maxPoint = MaxFeverPoint;
			Fever.SetGaugeMeterPosRatio(0, (float)feverNeed1 / maxPoint);
			Fever.SetGaugeMeterPosRatio(1, (float)feverNeed2 / maxPoint);

			LoadFeverPoint();

			var panel = Panel_Buttons.GetComponent<UIPanel>();
			orgClipRange = panel.clipRange;
			StatisticsHelper.SetReroll(0, false);
		}
	}

	/// <summary>
	/// Every enable sets applyStretch, so the button grid is re-fitted once after each activation.
	/// </summary>
	void LateUpdate()
	{
		if (applyStretch)
		{
			StartCoroutine(ApplyButtonGridStretch());
			applyStretch = false;
		}
	}

	/// <summary>
	/// Waits a frame before reading the view scale, then uses the smaller of its x and y scale for
	/// uniform scaling. Pivots 400 units apart at scale 0.8 give a clip width of 320. The clip
	/// centre and the grid scale are multiplied by the same factor, and the panel is moved onto the
	/// centre pivot.
	/// </summary>
	IEnumerator ApplyButtonGridStretch()
	{
		yield return null;

		var listUIPanel = Panel_Buttons.GetComponent<UIPanel>();
		Vector3 stretchScale0 = stretchedView.transform.localScale;
		float newScale = Mathf.Min(stretchScale0.x, stretchedView.transform.localScale.y);

		float width = Mathf.Abs(pivotLeftTop.transform.localPosition.x - pivotRightBottom.transform.localPosition.x) * newScale;
		float height = Mathf.Abs(pivotLeftTop.transform.localPosition.y - pivotRightBottom.transform.localPosition.y) * newScale;

		listUIPanel.clipRange = new Vector4(orgClipRange.x * newScale, orgClipRange.y * newScale, width, height);
		grid.gameObject.transform.localScale = new Vector3(newScale, newScale, 1);

		Panel_Buttons.transform.position = pivotButtonPanelCenter.transform.position;
	}

	/// <summary>
	/// Returns the panel to Begin and stops the looping slot sound, because the cleanup at the end
	/// of CO_Shuffle is skipped when a roll is cut short.
	/// </summary>
	void OnDisable()
	{
		try
		{
			if (mInit && state != State.Begin)
			{
				SetState(State.Begin);
			}
			if (mShuffleSound != null)
			{
				mShuffleSound.Stop();
				mShuffleSound.enabled = false;
				mShuffleSound = null;
			}
		}
		catch (System.Exception e)
		{
			if (DebugHelper.enableLog)
				Debug.LogWarning(e);
		}
	}

	/// <summary>
	/// The first enable is handled by Start, since mInit is still false then; each later enable
	/// restarts the sequence through CO_SetBegin.
	/// </summary>
	void OnEnable()
	{
		applyStretch = true;
		if (mInit)
		{
			StartCoroutine(CO_SetBegin());
		}
	}

	IEnumerator CO_SetBegin()
	{
		// 検証できていない
		// パネルを一旦非アクティブ・アクティブにして
		// スクリプトの復旧を待ってからリセットを行う
		yield return null;
		SetState(State.Begin);
		SetState(State.ShuffleOnBegin);
	}

	/// <summary>
	/// Cash spent through the exchange dialog, passed to the next RequestServerData; it is reset to
	/// 0 at every check.
	/// </summary>
	int ExCash_;
	/// <summary>
	/// Works out the coin shortfall for the pending refresh. With 100 coins and a cost of 150,
	/// needCoin is -50 and the exchange dialog opens; otherwise Shuffle starts at once.
	/// </summary>
	void CheckExchangeResourceProcess()
	{
		ExCash_ = 0;
		int needCoin = 0;

		if (mUseFever)
			needCoin = Mode.abs_me.force.coin - Util_ServerValue.GetCoinUnitBonusFeverRefresh(ju_, mRequestFeverPoint);
		else
			needCoin = Mode.abs_me.force.coin - GetRefreshCoin();

		if (needCoin < 0)
		{
			ExchangeResource res = new ExchangeResource(needCoin, 0, 0);
			ExCash_ = ExchangePurchase.CalCash(res);
			// The first callback starts the roll. The second gives back the fever points that
			// OnRefreshFever took and redraws the gauge.
			ExchangePurchase.Show(res, () =>
				{
					SetState(State.Shuffle);
				}
				, () =>
				{
					if (mUseFever)
					{
						mFeverPoint = mRequestFeverPoint;
						UpdateFeverSlider();
						RefreshFeverState();
					}
				});
		}
		else
		{
			SetState(State.Shuffle);
		}
	}

	void SetState(State _state)
	{
		// The new state is stored before the entry actions run, so guards such as the one in
		// Select see it.
		state = _state;
		switch ( state )
		{
		case State.Begin:
			ResetPosition();
			Select(null);
			SetButtonCollider(false);

			// Removes any unfinished cover tween so it cannot overwrite the scale restored on the
			// next line.
			var tweenScale = Cover.gameObject.GetComponent<TweenScale>();
			if (tweenScale != null)
				GameObject.Destroy(tweenScale);
			Cover.gameObject.transform.localScale = orgCoverScale;

			UIHelper.SetActive(Cover.gameObject, true);
			UIHelper.SetActive(Panel_RefreshInfo, false);
			UIHelper.SetActive(Button_OK, false);
			UIHelper.SetActive(Panel_Fever, false);
			UIHelper.SetActive(Fever.Panel_FeverGauge, enable_fever);

			Fever.Label_Change.text = string.Empty;

			UpdateFeverSlider();

			// Refresh stays disabled until medals exist, and OK is enabled only then.
			if (serverDataReceived)
			{
				CheckEnableRefreshButton();
			}
			else
			{
				UIHelper.EnableButton(Button_Refresh, false);
			}
			UIHelper.EnableButton(Button_OK, serverDataReceived);
			Label_Refresh.text = LangConf.GetText("text_unit_bonus_button_open");
			break;

		case State.HideCover:
			// CO_HideCover later calls OnHideCoverDone, which moves to Select.
			SFXTable.Play(SFX.NOTIFICATION);
			try
			{
				StartCoroutine(CO_HideCover());
			}
			catch (System.Exception e)
			{
				if (DebugHelper.enableLog)
					Debug.LogWarning(e);
			}
			break;

		case State.Select:
		{
			SetButtonCollider(true);
			UIHelper.SetActive(Cover.gameObject, false);
			UIHelper.SetActive(Panel_RefreshInfo, true);
			
			CheckEnableRefreshButton();

			int GoldNeedRefresh = GetRefreshCoin();
			RefreshCoinValue(GoldNeedRefresh.ToString());
			UIHelper.SetActive(Button_OK, true);
			UIHelper.EnableButton(Button_OK, true);
			Label_Refresh.text = LangConf.GetText("text_unit_bonus_button_refresh");
			// Pre-selects the button in the top visible slot.
			Select(GetTopButton());

			RefreshFeverState();
		} break;

		// serverDataReceived is recomputed from the unit. CO_Shuffle keeps rolling at full speed
		// until it is true, so a pending request simply extends the roll.
		case State.ShuffleOnBegin:
			UIHelper.SetActive(Cover.gameObject, false);
			UIHelper.EnableButton(Button_Refresh, false);
			UIHelper.EnableButton(Button_OK, false);
			Select(null);
			StartCoroutine(CO_Shuffle());
			serverDataReceived = (ju_.next_medals != null) && (ju_.next_medals.Length > 0);
			if (serverDataReceived)
			{
				serverMedalData = ju_.next_medals;
				SetServerData(serverMedalData);
			}
			else
			{
				StartCoroutine(RequestServerData(ExCash_));
			}
			break;
		
		case State.Shuffle:
			UIHelper.EnableButton(Button_Refresh, false);
			UIHelper.EnableButton(Button_OK, false);

			// Points come from the medals being replaced, which are still in ju_.next_medals until
			// the reply arrives.
			if (!mUseFever)
				AddFeverPoint();

			EnableFeverButton(false);
			Select(null);
			StartCoroutine(RequestServerData(ExCash_));
			StartCoroutine(CO_Shuffle());
			break;

		// Squashes the cover to a y scale of 1 and bounces it back to full size; the finish
		// message moves to CoverBlink.
		case State.ShowCover:
			SetButtonCollider(false);
			SFXTable.Play(SFX.BUILDING_PRODUCE);

			UIHelper.SetActive(Cover.gameObject, true);
			Cover.transform.localScale = new Vector3(orgCoverScale.x, 1.0f, 1.0f);

			var ts = TweenScale.Begin(Cover.gameObject, coverSlidingTime, orgCoverScale);
			ts.method = UITweener.Method.BounceIn;
			ts.eventReceiver = gameObject;
			ts.callWhenFinished = "OnShowCoverDone";
			break;

		case State.CoverBlink:
			// Flashes the cover, then moves on to HideCover.
			StartCoroutine(CO_CoverBlink());
			break;

		case State.SelectOK:
			SetButtonCollider(false);
			UIHelper.EnableButton(Button_Refresh, false);
			UIHelper.EnableButton(Button_OK, false);
			break;
	    }
	}

	void CheckEnableRefreshButton()
	{
		int GoldNeedRefresh = GetRefreshCoin();

		int GoldHave = Mode.abs_me.force.coin;
		bool Refreshable_Gold = true;
		UIHelper.EnableButton(Button_Refresh, Refreshable_Gold);

		int FeverGoldNeedRefresh = GetFeverRefreshCoin();
		bool FeverRefreshable = true;
		EnableFeverButton(FeverRefreshable);
	}

	/// <summary>
	/// The fever button also needs Panel_Fever active, which RefreshFeverState turns on only once
	/// points reach MinFeverPoint.
	/// </summary>
	void EnableFeverButton(bool enable)
	{
		bool fever_btn_enable = enable && enable_fever && Panel_Fever.active;
		UIHelper.EnableButton(Fever.Button_Refresh, fever_btn_enable);
	}

	/// <summary>
	/// Sums the bonus of every ability of every offered medal and converts the sum into fever
	/// points. For example two medals with abilities 3+3 and 2 give bonusSum 8. Medal ids missing
	/// from the meta table add nothing.
	/// </summary>
	void AddFeverPoint()
	{
		if (enable_fever && serverDataReceived && mFeverPoint < MaxFeverPoint)
		{
			int bonusSum = 0;
			for (int i = 0; i < ju_.next_medals.Length; i++)
			{
				string medalID = ju_.next_medals[i];
				JsonUnitMedalType type;
				if ( Mode.meta.unitMedalTypes.TryGetValue(medalID, out type) )
				{
					foreach ( var ability in type.ability )
						bonusSum += ability.bonus;
				}
			}
			if ( bonusSum > 0 )
			{
				int changePoint = Util_ServerValue.GetFeverChangePoint(bonusSum);
				mFeverPoint += changePoint;
				// Shows "+N", which fades to transparent over 1 s after a 1 s delay.
				Fever.Label_Change.text = "+" + changePoint;
				Fever.Label_Change.alpha = 1;
				var ta = UITweener.Begin<TweenAlpha>(Fever.Label_Change.gameObject, 1);
				ta.method = UITweener.Method.EaseInOut;
				ta.delay = 1;
				ta.from = 1;
				ta.to = 0;
				
				UpdateFeverSlider();
				RefreshFeverState();
			}
		}
	}

	int GetRefreshCoin()
	{
		return Util_ServerValue.GetCoinUnitBonusRefresh(ju_);
	}

	int GetFeverRefreshCoin()
	{
		return Util_ServerValue.GetCoinUnitBonusFeverRefresh(ju_, mFeverPoint);
	}

	int GetBuyCoin(string medalID)
	{
		return Util_ServerValue.GetCoinUnitBonusInstantBuy(ju_, medalID);
	}

	void RefreshCoinValue(string coin)
	{
		Label_Gold.text = coin;
	}

	void RefreshFeverCoinValue(string coin)
	{
		Fever.Label_Gold.text = coin;
	}
	
	void Update()
	{
	}

	/// <summary>
	/// Ignored while any request is pending. On the rolling tab it sends the award for the selected
	/// button; on the shop tab it asks for confirmation and calls BuyMedalOK on acceptance.
	/// </summary>
	void OnOK()
	{
		if ( reqState != RequestState.None )
			return;

		if ( curTab == Tab.Rolling )
		{
			_unit_bonus_select_button SelectButton = GetSelectButton();
			if ( eventReceiver != null && SelectButton != null )
			{
				StartCoroutine(RequestAwardMedal(SelectButton));
				SetState(State.SelectOK);
			}
		}
		else if ( curTab == Tab.Shop )
		{
			if ( !string.IsNullOrEmpty(mSelectShopMedalID) )
			{
				int cost = GetBuyCoin(mSelectShopMedalID);
				JsonUnitMedalType mt;
				if ( Mode.meta.unitMedalTypes.TryGetValue(mSelectShopMedalID, out mt) )
				{
					Helper.View.Modal.ShowCoinBuyAsk(
						mt.name
						, cost
						, BuyMedalOK
						, null);
				}
			}
		}
	}

	void BuyMedalOK()
	{
		StartCoroutine(RequestBuyMedal());
	}

	/// <summary>
	/// With fewer than three cached medals, new ones are requested with no exchange cash; otherwise
	/// the cached ones fill the buttons.
	/// </summary>
	public void Refresh(Unit _unit)
	{
		ju_ = _unit.jvalue_;

		if ( ju_.next_medals == null || ju_.next_medals.Length < 3 )
		{
			StartCoroutine(RequestServerData(0));
		}
		else
		{
			SetServerData(ju_.next_medals);
		}
	}
	
	/// <summary>
	/// A first press from Begin only reveals the list. A press from Select is a paid re-roll and
	/// goes through the coin check.
	/// </summary>
	void OnRefresh()
	{
		if ( reqState != RequestState.None )
			return;

		mUseFever = false;
		mRequestFeverPoint = 0;

		if ( state == State.Begin )
			SetState(State.HideCover);
		else if ( state == State.Select )
			CheckExchangeResourceProcess();
	}

	/// <summary>
	/// Moves the whole gauge into mRequestFeverPoint and empties it before the coin check; a failed
	/// exchange puts the points back.
	/// </summary>
	void OnRefreshFever()
	{
		if ( reqState != RequestState.None )
			return;

		if (mFeverPoint < MinFeverPoint)
			return;

		mUseFever = true;
		mRequestFeverPoint = mFeverPoint;

		mFeverPoint = 0;
		SetFeverLight(0);
		Util.AddFX(Panel_Buttons, WarcloudApp.BC.FX.FeverUnitBonusPrefab, Vector3.zero);
		UpdateFeverSlider();

		if ( state == State.Begin )
			SetState(State.HideCover);
		else if ( state == State.Select )
			CheckExchangeResourceProcess();
	}

	/// <summary>
	/// The state check makes a late callback ignore a state that has already moved on.
	/// </summary>
	void OnHideCoverDone()
	{
		if ( state == State.HideCover )
			SetState(State.Select);
	}

	void OnShowCoverDone()
	{
		if ( state == State.ShowCover )
			SetState(State.CoverBlink);
	}

	/// <summary>
	/// Waits one frame, then tweens the cover's y scale to 1 with x unchanged. The state changes
	/// before the tween ends: 1.5 - 0.4 = 1.1 s.
	/// </summary>
	IEnumerator CO_HideCover()
	{
		yield return null;

		Vector3 zeroScale = new Vector3(orgCoverScale.x, 1.0f, 1.0f);
		var ts = TweenScale.Begin(Cover.gameObject, coverSlidingTime, zeroScale);
		ts.method = UITweener.Method.BounceIn;

		yield return new WaitForSeconds(coverSlidingTime - 0.4f);

		OnHideCoverDone();
	}


	/// <summary>
	/// Twenty random colours 0.05 s apart blink for about 1 s. If the state changes meanwhile, the
	/// tween is removed and the original colour restored.
	/// </summary>
	IEnumerator CO_CoverBlink()
	{
		Color orgColor = Cover.color;
		float delay = 0.05f;
		for ( int ii = 0; ii < 20; ++ii )
		{
			Color nextColor = new Color(
				UnityEngine.Random.Range(0.0f, 1.0f)
				,UnityEngine.Random.Range(0.0f, 1.0f)
				,UnityEngine.Random.Range(0.0f, 1.0f)
				,1.0f);
			TweenColor.Begin(Cover.gameObject, delay, nextColor);
			yield return new WaitForSeconds(delay);

			if ( state != State.CoverBlink )
			{
				var tweenColor = Cover.gameObject.GetComponent<TweenColor>();
				if (tweenColor != null)
					GameObject.Destroy(tweenColor);
				Cover.color = orgColor;
				yield break;
			}
		}

		Cover.color = orgColor;
		SetState(State.HideCover);
	}

	/// <summary>
	/// Stacks the buttons downward from y 0 in steps of buttonHeight (0, -60, -120 … with the
	/// default height) and re-initialises their offset components.
	/// </summary>
	void ResetPosition()
	{
		try
		{
			float yy = 0;
			for (int ii = 0; ii < selectButtons.Length; ++ii)
			{
				var button = selectButtons[ii];

				Vector3 pos = button.transform.localPosition;
				pos.y = yy;
				button.transform.localPosition = pos;

				UIButtonOffsetEx uiOffset = button.GetComponent<UIButtonOffsetEx>();
				uiOffset.Init();

				yy -= buttonHeight;
			}
		}
		catch (System.Exception e)
		{
			if (DebugHelper.enableLog)
				Debug.LogWarning(e);
		}
	}

	/// <summary>
	/// Moves every button down by velocity × frame time. A button that passes the lowest slot,
	/// -(n-1)·h, wraps up by n·h and shows a random medal. With 4 buttons and h 60 the limit is
	/// -180, so -185 becomes 55.
	/// </summary>
	private void Rolling(float _rollingVelocity)
	{
		float slideY = _rollingVelocity * Time.deltaTime;
		int checkValue = selectButtons.Length - 1;
		for (int ii = 0; ii < selectButtons.Length; ++ii)
		{
			Vector3 pos = selectButtons[ii].transform.localPosition;
			pos.y -= slideY;
			if (pos.y <= -buttonHeight * checkValue)
			{
				pos.y += buttonHeight * selectButtons.Length;
				SetDummyButtonInfo(selectButtons[ii]);
			}
			selectButtons[ii].transform.localPosition = pos;
		}
	}
	
	/// <summary>
	/// Disables or re-enables the click offset effect and the collider together, so buttons cannot
	/// be picked while rolling.
	/// </summary>
	void SetButtonCollider(bool enable)
	{
		for (int ii = 0; ii < selectButtons.Length; ++ii)
		{
			var button = selectButtons[ii].GetComponent<UIButtonOffsetEx>();
			button.enabled = enable;
			if (enable)
				button.Init();
			selectButtons[ii].GetComponent<BoxCollider>().enabled = enable;
		}
	}

	AudioSource mShuffleSound;

	/// <summary>
	/// Rolls in three phases. It goes at full speed until the reply has arrived and the timer has
	/// run out (fever adds 3 s before scaling). It then slows toward rollingMinVelocity. Finally it
	/// keeps rolling until the server medals land.
	/// </summary>
	IEnumerator CO_Shuffle()
	{
		SetButtonCollider(false);

		mShuffleSound = SFXTable.Play(SFX.SLOT_RUN);

		float delayTime = rollingFullSpeedTime + (mUseFever ? 3 : 0);
		delayTime *= globalSpeedModifier;
		float rollingVelocity = rollingMaxVelocity;
		while (!serverDataReceived || delayTime > 0.0f)
		{
			Rolling(rollingVelocity);
			delayTime -= Time.deltaTime;
			yield return null;
		}

		delayTime = rollingSlowDownTime + (mUseFever ? 1.2f : 0);
		delayTime *= globalSpeedModifier;
		while (delayTime > 0.0f)
		{
			Rolling(rollingVelocity);
			rollingVelocity = Mathf.Max(rollingMinVelocity, rollingVelocity - rollingSlowDownAcc * Time.deltaTime);
			delayTime -= Time.deltaTime;
			yield return null;
		}

		// Each button that wraps in this phase receives the next server medal in order. Once all
		// are placed and the first one reaches -(count-1)·h, the server medals fill the top slots:
		// -120, -60 and 0 for three medals with h 60.
		_unit_bonus_select_button firstServerButton = null;
		int curServerDataCount = 0;
		bool completed = false;
		while (!completed)
		{
			float adjustSlideY = 0;

			float slideY = rollingVelocity * Time.deltaTime;
			int showCount = selectButtons.Length - 1;

			for (int ii = 0; ii < selectButtons.Length; ++ii)
			{
				var button = selectButtons[ii];
				Vector3 pos = button.transform.localPosition;
				pos.y -= slideY;

				float exactShowBottom = -buttonHeight * (serverDataTotalCount - 1);
				if (button == firstServerButton && curServerDataCount >= serverDataTotalCount && pos.y <= exactShowBottom)
				{
					// Overshoot past the exact slot; for example -123 gives +3, applied to every
					// button so the stack stays evenly spaced.
					adjustSlideY = exactShowBottom - pos.y;
					completed = true;
				}

				if (pos.y <= -buttonHeight * showCount)
				{
					if (curServerDataCount < serverDataTotalCount)
					{
						if (curServerDataCount == 0)
						{
							firstServerButton = button;
						}
						SetServerButtonInfo(button, serverMedalData[curServerDataCount], curServerDataCount);
						++curServerDataCount;
					}
					pos.y += buttonHeight * selectButtons.Length;
				}
				button.transform.localPosition = pos;
			}

			if (completed)
			{
				for (int ii = 0; ii < selectButtons.Length; ++ii)
				{
					var button = selectButtons[ii];
					Vector3 pos = button.transform.localPosition;
					pos.y += adjustSlideY;
					button.transform.localPosition = pos;
				}
			}

			rollingVelocity = Mathf.Max(rollingMinVelocity, rollingVelocity - rollingSlowDownAcc * Time.deltaTime);
			yield return null;
		}

		if (mShuffleSound != null)
		{
			mShuffleSound.Stop();
			mShuffleSound.enabled = false;
			mShuffleSound = null;
		}
		SFXTable.Play(SFX.SLOT_STOP);

		// Redraws every button from its stored medal, since the dummy faces set while rolling
		// never change medalID.
		for (int ii = 0; ii < selectButtons.Length; ++ii)
		{
			SetBonusButton(selectButtons[ii], selectButtons[ii].medalID, selectButtons[ii].serverIndex);
		}
		SetButtonCollider(true);

		SetState(State.Select);
	}

	/// <summary>
	/// Converts points to a slider fraction, for example 45 of 100 gives 0.45, and animates over
	/// 0.2 s only on a change.
	/// </summary>
	void UpdateFeverSlider()
	{
		float newValue = (float)mFeverPoint / MaxFeverPoint;
		Fever.feverSliderValue.Change(newValue);
		if (Fever.feverSliderValue.changed)
		{
			UIHelper.MoveSlider(Fever.feverSliderValue, 0.2f);
		}
	}

	/// <summary>
	/// At or above the first threshold it shows the panel, picks the gauge sprite by level, pulses
	/// the outline, prices the fever refresh and lights one lamp per level. Below the threshold it
	/// resets these. The slide and its sounds play only when mFeverEnabled flips.
	/// </summary>
	void RefreshFeverState()
	{
		if (!enable_fever)
			return;

		if (mFeverPoint >= MinFeverPoint)
		{
			UIHelper.SetActive(Panel_Fever, true);

			int level = Util_ServerValue.GetFeverLevel(mFeverPoint);
			Fever.Sprite_Gauge.spriteName = gaugeSprite[Mathf.Clamp(level - 1, 0, gaugeSprite.Length - 1)];

			float outlineDelay = 1.5f;
			var tc = UITweener.Begin<TweenColor>(Sprite_RollingOutline.gameObject, outlineDelay);
			tc.method = UITweener.Method.EaseInOut;
			tc.style = UITweener.Style.PingPong;
			tc.from = Util.White;
			tc.to = Util.ColorGameOrange;

			if (!mFeverEnabled)
			{
				SFXTable.Play(SFX.EXP_UP);
				SFXTable.Play(SFX.LOADING_WAIT);
				var start = UITweener.Begin<TweenPosition>(Fever.Panel_Slide, 0.8f);
				start.method = UITweener.Method.EaseInOut;
				start.from = Fever.Panel_Slide.transform.localPosition;
				start.to = Fever.Trans_Open.transform.localPosition;
			}

			int GoldNeedRefresh = GetFeverRefreshCoin();
			RefreshFeverCoinValue(GoldNeedRefresh.ToString());

			SetFeverLight(level);

			if (serverDataReceived)
			{
				CheckEnableRefreshButton();
			}
			else
			{
				UIHelper.EnableButton(Fever.Button_Refresh, false);
			}
			mFeverEnabled = true;
		}
		else
		{
			Fever.Sprite_Gauge.spriteName = gaugeSprite[0];
			GameObject.Destroy(Sprite_RollingOutline.gameObject.GetComponent<TweenColor>());
			Sprite_RollingOutline.color = Util.White;

			if (mFeverEnabled)
			{
				SFXTable.Play(SFX.LOADING_WAIT);
				var start = UITweener.Begin<TweenPosition>(Fever.Panel_Slide, 0.8f);
				start.method = UITweener.Method.EaseInOut;
				start.from = Fever.Panel_Slide.transform.localPosition;
				start.to = Fever.Trans_Close.transform.localPosition;
			}

			SetFeverLight(0);
			
			mFeverEnabled = false;
		}
	}

	/// <summary>
	/// Lights the first count lamps red and the rest white; level 2 lights lamps 0 and 1.
	/// </summary>
	void SetFeverLight(int count)
	{
		for (int i = 0; i < Fever.Sprite_Lights.Length; ++i)
		{
			bool light = i < count;
			Fever.Sprite_Lights[i].color = light ? Color.red : Color.white;
		}
	}

	/// <summary>
	/// Dropped when the same unit is already in flight or any other request is pending. Clearing
	/// serverDataReceived keeps CO_Shuffle at full speed until the reply arrives.
	/// </summary>
	private IEnumerator RequestServerData(int ex_cash)
	{
		int unitID = ju_.id;
		if( requestIDs.Contains(unitID ) )
		{
			yield break;
		}
		if (reqState != RequestState.None)
		{
			yield break;
		}
		reqState = RequestState.Refresh;
		requestIDs.Add(unitID);

		serverDataReceived = false;

		int feverPoint = mUseFever ? mRequestFeverPoint : 0;
		GetUnitMedals cmd = new GetUnitMedals(unitID, feverPoint, ex_cash);
		Util.RPC_Send(cmd, new RPCHandlers(delegate(object req, RPCClient client)
		{
			var cmd2 = (GetUnitMedals)req;
			reqState = RequestState.None;
			JsonUnit newJU = null;

			// 演出時間短縮(全体)
			rollingFullSpeedTime = Mathf.Max(rollingFullSpeedTime - this.rollingFullSpeedTimeSub, rollingFullSpeedTimeMin);
			rollingSlowDownTime = Mathf.Max(rollingSlowDownTime - this.rollingSlowDownTimeSub, rollingSlowDownTimeMin);

			try
			{
				Helper.Net.update_force(cmd2.response.force);

				// If the panel has switched units meanwhile, the reply is stored on the requested
				// unit taken from the player's unit table.
				newJU = (ju_.id == unitID) ? ju_ : null; // ju_ は常に最新
				if (newJU == null)
				{
					Mode.abs_me.units.TryGetValue(unitID, out newJU);
				}
			}
			catch(System.Exception e)
			{
				if (DebugHelper.enableLog)
					Debug.LogWarning(e);
			}

			if (newJU != null)
			{
				newJU.next_medals = cmd2.response.medals;
			}

			try
			{
				SetServerData(cmd2.response.medals);
			}
			catch(System.Exception e)
			{
				if (DebugHelper.enableLog)
					Debug.LogWarning(e);
			}
			requestIDs.Remove(unitID);

			RecordFeverPoint();
		}, delegate(object req, RPCClient client)
		{
			// On failure the cached medals are used if there are enough; otherwise the dialog
			// closes.
			reqState = RequestState.None;
			requestIDs.Remove(unitID);
			try
			{
				if (ju_.next_medals != null && ju_.next_medals.Length >= serverDataTotalCount)
					SetServerData(ju_.next_medals);
				else
					DestroyDialog();
			}
			catch(System.Exception e)
			{
				if (DebugHelper.enableLog)
					Debug.LogWarning(e);
			}
		}));
	}

	public static void ResetFeverPoint()
	{
	}

	void LoadFeverPoint()
	{
	}

	void RecordFeverPoint()
	{
	}

	/// <summary>
	/// Finds the server index of the chosen medal and gives up if it is no longer offered. The
	/// receiver gets Prepare, the dialog is destroyed, and the reply sends Complete or Cancel;
	/// success also empties the fever gauge.
	/// </summary>
	IEnumerator RequestAwardMedal(_unit_bonus_select_button awardBtn)
	{
		JsonUnit ju = ju_;
		string medalID = awardBtn.medalID;
		int index = -1;
		for( int ii = 0; ii < ju.next_medals.Length; ++ii )
		{
			if( medalID == ju.next_medals[ii] )
			{
				index = ii;
				break;
			}
		}

		if( index < 0 )
		{
			yield break;
		}

		ju.next_medals = null; // 複数回リクエストを送れない用の対策

		if (reqState != RequestState.None)
		{
			yield break;
		}
		reqState = RequestState.Award;

		if (eventReceiver != null)
		{
			eventReceiver.SendMessage("AddUnitBonusPrepare", awardBtn.bonusButton, SendMessageOptions.DontRequireReceiver);
			DestroyDialog();

			AwardUnitMedal cmd = new AwardUnitMedal(ju.id, medalID, index);
			Util.RPC_Send(cmd, new RPCHandlers(delegate(object req, RPCClient client)
			{
				var cmd2 = (AwardUnitMedal)req;
				reqState = RequestState.None;
				Helper.Net.update_unit(cmd2.response.unit);
				try
				{
					Helper.Net.update_force(cmd2.response.force);
				}
				catch(System.Exception e)
				{
					if (DebugHelper.enableLog)
						Debug.LogWarning(e);
				}
				if (eventReceiver != null)
				{
					Util.RefreshCommonTooltip();
					try
					{
						eventReceiver.SendMessage("AddUnitBonusComplete", awardBtn.bonusButton, SendMessageOptions.DontRequireReceiver);
					}
					catch (System.Exception e)
					{
						if (DebugHelper.enableLog)
							Debug.LogWarning(e);
					}
				}
				mFeverPoint = 0;
				RecordFeverPoint();
				UpdateFeverSlider();
			}, delegate(object req, RPCClient client)
			{
				reqState = RequestState.None;
				try
				{
					eventReceiver.SendMessage("AddUnitBonusCancel", awardBtn.bonusButton, SendMessageOptions.DontRequireReceiver);
				}
				catch (System.Exception e)
				{
					if (DebugHelper.enableLog)
						Debug.LogWarning(e);
				}
			}));
		}
	}

	/// <summary>
	/// Buys the selected shop medal and notifies eventReceiver with the same Prepare, Complete and
	/// Cancel messages as an award.
	/// </summary>
	IEnumerator RequestBuyMedal()
	{
		if (reqState != RequestState.None )
			yield break;

		reqState = RequestState.Award;
		var btn = GetSelectShopMedalButton();
		if (eventReceiver != null && btn != null)
		{
			eventReceiver.SendMessage("AddUnitBonusPrepare", btn, SendMessageOptions.DontRequireReceiver);
			DestroyDialog();

			BuyUnitMedal cmd = new BuyUnitMedal(ju_.id, mSelectShopMedalID);
			Util.RPC_Send(cmd, new RPCHandlers(delegate(object req, RPCClient client)
			{
				var cmd2 = (BuyUnitMedal)req;
				reqState = RequestState.None;
				Helper.Net.update_unit(cmd2.response.unit);
				try
				{
					Helper.Net.update_force(cmd2.response.force);
				}
				catch(System.Exception e)
				{
					if (DebugHelper.enableLog)
						Debug.LogWarning(e);
				}
				if ( eventReceiver != null  )
				{
					Util.RefreshCommonTooltip();
					try
					{
						eventReceiver.SendMessage("AddUnitBonusComplete", btn, SendMessageOptions.DontRequireReceiver);
					}
					catch (System.Exception e)
					{
						if (DebugHelper.enableLog)
							Debug.LogWarning(e);
					}
				}
			}, delegate(object req, RPCClient client)
			{
				reqState = RequestState.None;
				try
				{
					eventReceiver.SendMessage("AddUnitBonusCancel", btn, SendMessageOptions.DontRequireReceiver);
				}
				catch (System.Exception e)
				{
					if (DebugHelper.enableLog)
						Debug.LogWarning(e);
				}
			}));
		}
	}

	/// <summary>
	/// Copies the medals by position into serverMedalData and onto the first buttons. From Begin it
	/// starts the reveal; in Select it re-enables refresh and OK.
	/// </summary>
	private void SetServerData(string[] medals)
	{
		serverDataReceived = true;
		int ii = 0;
		foreach( var medalID in medals )
		{
			serverMedalData[ii] = medalID;
			SetServerButtonInfo(selectButtons[ii], medalID, ii);
			++ii;
		}

		if( state == State.Begin )
			SetState(State.HideCover);
		else if( state == State.Select )
			UIHelper.EnableButton(Button_Refresh, true);

		if( state == State.Select )
			UIHelper.EnableButton(Button_OK, true);
	}

	/// <summary>
	/// An id missing from the meta table is logged and the button is left unchanged.
	/// </summary>
	private void SetServerButtonInfo(_unit_bonus_select_button btn, string medalID, int serverIndex)
	{
		if ( !Mode.meta.unitMedalTypes.ContainsKey(medalID) )
		{
			if(DebugHelper.enableLog) Debug.LogError("Unknown MedalID: " + medalID);
			return;
		}

		SetBonusButton(btn, medalID, serverIndex);
	}

	void SetBonusButton(_unit_bonus_select_button btn, string medalID, int serverIndex)
	{
		JsonUnitMedalType type;
		if ( Mode.meta.unitMedalTypes.TryGetValue(medalID, out type) )
		{
			btn.medalID = medalID;
			btn.serverIndex = serverIndex;
			btn.bonusButton.SetButton(medalID, false);
			btn.Label_Bonus.text = type.name;
		}
	}

	/// <summary>
	/// Builds the pool of random faces. A promoted unit holding at least MAX_UNIT_LEVEL-1 medals
	/// uses medals with promote_ratio above 0. Otherwise it uses medals whose feverStep exceeds the
	/// fever level, so level 2 keeps only steps 3 and up. An empty pool leaves the button
	/// unchanged.
	/// </summary>
	void SetDummyButtonInfo(_unit_bonus_select_button btn)
	{
		bool retry = true;

		int feverLevel = 0;
		if (mUseFever)
		{
			feverLevel = Util_ServerValue.GetFeverLevel(mRequestFeverPoint);
		}

		List<JsonUnitMedalType> medalList = new List<JsonUnitMedalType>();
		bool promoted = ju_.wasPromote && !(ju_.medals.Length < (GameConfig.MAX_UNIT_LEVEL - 1)); // 最終メダルを持っている状態でProを超越
		foreach (var item in Mode.meta.unitMedalTypes.Values)
		{
			if (promoted)
			{
				if (item.promote_ratio > 0)
					medalList.Add(item);
			}
			else
			{
				if (item.feverStep > feverLevel && item.ratio > 0)
					medalList.Add(item);
			}
		}

		if ( 0 < medalList.Count )
		{
			int Count = medalList.Count;
			do
			{
				int Random_value = UnityEngine.Random.Range(0, Count);
				int Count2 = 0;
				foreach (var item in medalList)
				{
					if (Count2 == Random_value)
					{
						btn.bonusButton.SetButton(item.id, false);
						btn.Label_Bonus.text = item.name;
						retry = false;
						break;
					}
					++Count2;
				}
			} while (retry);
		}
	}

	void Select(_unit_bonus_select_button btn)
	{
		// In Select any button, or none, may be chosen. In Begin or Shuffle only clearing is
		// accepted, and in every other state the call is ignored.
		if ( state != State.Select && (btn != null || (state != State.Begin && state != State.Shuffle)) )
			return;
		for (int ii = 0; ii < selectButtons.Length; ++ii)
		{
			bool isSelect = ( selectButtons[ii] == btn );
			selectButtons[ii].Select(isSelect);
			SetBonusButton(selectButtons[ii], selectButtons[ii].medalID, selectButtons[ii].serverIndex); // プレゼントを受け取ったらすぐに描画する
		}
	}

	/// <summary>
	/// Picks the highest button at or below y = 1; buttons at 0.4 and -60 give the one at 0.4.
	/// </summary>
	_unit_bonus_select_button GetTopButton()
	{
		_unit_bonus_select_button topBtn = null;
		float topY = 0;
		for (int ii = 0; ii < selectButtons.Length; ++ii)
		{
			var btn = selectButtons[ii];
			if (btn.transform.localPosition.y <= 1.0f) // positionの計算誤差？で微妙に違う可能性があり、 <=0 では取得できないこともあるので様子を見る
			{
				if ( topBtn == null || btn.transform.localPosition.y > topY )
				{
					topY = btn.transform.localPosition.y;
					topBtn = btn;
				}
			}
		}
		return topBtn;
	}

	_unit_bonus_select_button GetSelectButton()
	{
		for (int ii = 0; ii < selectButtons.Length; ++ii)
		{
			if ( selectButtons[ii].isSelect )
			{
				return selectButtons[ii];
			}
		}
		return null;
	}
	
	/// <summary>
	/// Tabs switch only in Select with no request pending.
	/// </summary>
	void OnCategoryRolling()
	{
		if( enableChangeTab )
		{
			SelectTab(Tab.Rolling);
		}
	}
	
	void OnCategoryShop()
	{
		if( enableChangeTab )
		{
			SelectTab(Tab.Shop);
		}
	}

	/// <summary>
	/// The shop tab is refused with a notice when buying is disabled, leaving curTab unchanged.
	/// CategoryTabs is indexed by Tab and needs an entry for each of Rolling and Shop.
	/// </summary>
	void SelectTab(Tab newTab)
	{
		if ( newTab == curTab )
			return;

		if ( newTab == Tab.Shop && !Util_ServerValue.enable_buy_unit_medal )
		{
			Helper.View.Modal.ShowSimpleConfirm("text_unable_buy_unit_medal", null);
			return;
		}

		curTab = newTab;

		for ( int ii = 0; ii < (int)Tab.Max; ++ii )
		{
			var ctab = CategoryTabs[ii];
			bool isCurrent = ( curTab == (Tab)ii );
			ctab.BG.spriteName = !isCurrent ? "frame_battle_mapname_top" : "frame_whiteback";
			ctab.BG.color = !isCurrent ? Color.gray : Color.white;
			ctab.Label.color = !isCurrent ? Color.gray : Util.ColorGameYellow;
		}
		
		string okBtnKey = string.Empty;
		switch (curTab)
		{
		case Tab.Rolling:
			UIHelper.ShowByLayer(Panel_Buttons, true);
			UIHelper.ShowByLayer(Grid_Shop.gameObject, false);
			UIHelper.SetActive(Sprite_ShopSelect.gameObject, false);
			UIHelper.SetActive(Button_Refresh, true);
			UIHelper.SetActive(BuyInfo.Panel_BuyInfo, false);
			UIHelper.EnableButton(Button_OK, serverDataReceived);
			UIHelper.SetActive(Panel_ShopClosed, false);

			okBtnKey = "ButtonMedalSelect";
			int GoldNeedRefresh = GetRefreshCoin();
			RefreshCoinValue(GoldNeedRefresh.ToString());
			break;

		case Tab.Shop:
			UIHelper.ShowByLayer(Panel_Buttons, false);
			UIHelper.ShowByLayer(Grid_Shop.gameObject, true);
			UIHelper.SetActive(Sprite_ShopSelect.gameObject, true);
			UIHelper.SetActive(Button_Refresh, false);
			UIHelper.SetActive(BuyInfo.Panel_BuyInfo, true);

			okBtnKey = "ButtonMedalBuy";

			bool enabledDay = Util_ServerValue.is_open_buy_unit_medal_day;
			UIHelper.SetActive(Panel_ShopClosed, !enabledDay);
			if ( !enabledDay )
			{
				string dayText = GetOpenBuyUnitMedalDayText();
				Label_ShopClosed.text = dayText;
			}

			// The shop grid is built once, from medals with ratio above 0 and exactly two
			// abilities each worth 3, named Button_00, Button_01 and so on; the first one is
			// selected. Later visits reselect the stored medal.
			if ( Grid_Shop.transform.childCount == 0 )
			{
				_button_unit_bonus firstSelectBtn = null;
				int ii = 0;
				foreach ( var medalData in Mode.meta.unitMedalTypes.Values )
				{
					if ( medalData.ratio <= 0 ) continue;
					if ( medalData.ability.Length != 2 ) continue;
					if ( medalData.ability[0].bonus != 3 ) continue;
					if ( medalData.ability[1].bonus != 3 ) continue;

					string btnName = string.Format("Button_{0:d2}", ii++);
					var btnObj = AddPrefab(Grid_Shop.gameObject, Prefab_MedalButton, btnName);

					var uiMsg = btnObj.AddComponent<UIButtonMessage>();
					uiMsg.target = gameObject;
					uiMsg.functionName = "OnShopMedalClick";

					var btn = btnObj.GetComponent<_button_unit_bonus>();
					if ( btn != null )
					{
						btn.SetButton(medalData.id);
						if (firstSelectBtn == null)
							firstSelectBtn = btn;
					}
				}
				Grid_Shop.Reposition();
				if ( firstSelectBtn != null )
				{
					SelectShopButton(firstSelectBtn);
				}
			}
			else
			{
				if ( !string.IsNullOrEmpty(mSelectShopMedalID) )
				{
					var sbtn = GetSelectShopMedalButton();
					if ( sbtn != null )
						SelectShopButton(sbtn);
				}
			}

			break;
		}

		Local_OK.key = okBtnKey;
		Local_OK.Localize();
	}

	/// <summary>
	/// Maps each character of the configured day string to a localisation key; "06" gives
	/// DayOfWeek0 and DayOfWeek6, joined with commas into the description.
	/// </summary>
	string GetOpenBuyUnitMedalDayText()
	{
		string s = Util_ServerValue.open_buy_unit_medal_day;
		List<string> dayList = new List<string>();
		for ( int ii = 0; ii < s.Length; ++ii )
		{
			char d = s[ii];
			dayList.Add(Localization.instance.Get("DayOfWeek" + d));
		}

		string joindays = string.Join(",", dayList.ToArray());
		return string.Format(Localization.instance.Get("BuyUnitMedalOpenDayDesc"), joindays);
	}

	_button_unit_bonus GetSelectShopMedalButton()
	{
		if ( !string.IsNullOrEmpty(mSelectShopMedalID) )
		{
			for ( int ii = 0; ii < Grid_Shop.transform.childCount; ++ii )
			{
				var tr = Grid_Shop.transform.GetChild(ii);
				var btn = tr.GetComponent<_button_unit_bonus>();
				if ( btn != null && btn.medalID == mSelectShopMedalID )
					return btn;
			}
		}
		return null;
	}

	void OnShopMedalClick(GameObject btnObj)
	{
		if ( btnObj != null )
		{
			var btn = btnObj.GetComponent<_button_unit_bonus>();
			if ( btn != null )
			{
				SelectShopButton(btn);
			}
		}
	}

	/// <summary>
	/// Moves the highlight onto the button. OK needs an open day, enough coins and at least one
	/// "buy-medal" item; on a closed day the price shows "?".
	/// </summary>
	void SelectShopButton(_button_unit_bonus btn)
	{
		Sprite_ShopSelect.transform.position = btn.transform.position;

		bool canBuy = false;
		bool enabledDay = Util_ServerValue.is_open_buy_unit_medal_day;
		if ( enabledDay )
		{
			int cost = GetBuyCoin(btn.medalID);
			RefreshCoinValue(cost.ToString());
			canBuy = Mode.abs_me.force.coin >= cost;
		}
		else
		{
			RefreshCoinValue("?");
		}

		mSelectShopMedalID = btn.medalID;

		bool haveItem = false;
		JsonGameItem jgi;
		if ( Mode.abs_me.items.TryGetValue("buy-medal", out jgi) )
		{
			haveItem = jgi.count > 0;
		}
		
		UIHelper.SetActive(BuyInfo.Mark_DontHave.gameObject, !haveItem);

		bool okEnabled = enabledDay && canBuy && haveItem;
		UIHelper.EnableButton(Button_OK, okEnabled);
	}
	

	/// <summary>
	/// Destroys the whole panel object; any exception from Destroy is swallowed.
	/// </summary>
	void DestroyDialog()
	{
		try
		{
			Destroy(gameObject);
		}
		catch (System.Exception)
		{
			// nop
		}
	}
}
