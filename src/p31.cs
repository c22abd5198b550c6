/*
 * Runs a cash-purchase modal and a combat-start button. Start wires the click handlers, adds one
 * grid row per listed cash product and removes the test button; CashCharge then buys whichever row
 * is checked. Store results come back through the static ExternalCashChargeProcess. It caches the
 * parsed Google Play order in BillingOrders and sends the signed receipt to the server.
 * OnBillingOK or OnBillingError then show notices, confirm pending purchases and clear the static
 * cashChargeInProgress flag that blocks a second purchase. _StartCombatHandler checks units,
 * energy and combat costs, asks for confirmation on boss combats, and then starts the combat.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
/// <summary>
/// Modal anchor whose public fields are assigned on the object. Start uses the buttons, Grid and
/// CashItemPrefab directly, so a missing one throws there.
/// </summary>
public class _modal_cash_charge_Anchor : UI.ScriptBase
{
	#region Game Object
	
	public UnityEngine.GameObject mCashChargeButton;
	public UnityEngine.GameObject mCashExternalChargeButton;
	/// <summary>
	/// Only a placeholder in the layout: Start destroys it after the items are built.
	/// </summary>
	public UnityEngine.GameObject mCashTestButton;
	public UnityEngine.GameObject mCloseButton;
	
	public UILabel mCommentLabel;
	
	#endregion

	#region  Prefabs

	/// <summary>
	/// Instantiated once per shown product under Grid; each instance must carry a cash_item_button,
	/// or AddCashItems throws on SetProduct.
	/// </summary>
	public UnityEngine.GameObject CashItemPrefab;

	#endregion

	public UIGrid Grid;

	/// <summary>
	/// These four objects and Grid go to UIHelper.StretchGrid, one frame after the first
	/// LateUpdate.
	/// </summary>
	public GameObject dragPanelObject;
	public GameObject pivotLeftTop;
	public GameObject pivotRightBottom;
	public GameObject stretchedView;
	/// <summary>
	/// One-shot switch: LateUpdate clears it so the stretch is scheduled once per modal.
	/// </summary>
	private bool applyStretch = true;

	#region Runtime
	
	/// <summary>
	/// Handlers are attached before the rows exist. ResetButtons runs last, so the external button
	/// shows the current ad count.
	/// </summary>
	private void Start()
	{	
		UI.ClickHandler<_modal_cash_charge_Anchor>.AttachScript<_CashCharge>(mCashChargeButton, this);
		UI.ClickHandler<_modal_cash_charge_Anchor>.AttachScript<_CloseCashChargeDialog>(mCloseButton, this);
		_AdvertiseExternal ad = UI.ClickHandler<_modal_cash_charge_Anchor>.AttachScript<_AdvertiseExternal>(mCashExternalChargeButton, this);

		// Keeps the ad handler on the external-charge click script for later use by that script.
		ad.adHandler = AdvertiseHandler.AdAttach(mCashExternalChargeButton);

		AddCashItems();

		GameObject.Destroy(mCashTestButton);
		ResetButtons();
	}
	/// <summary>
	/// Disables the button's UILocalize so it cannot put back the localized key text over the label
	/// written below. The label shows remaining/max: with show_ad_max 5 and show_ad_count 2 it ends
	/// in "3/5". A count above max gives a negative remainder as is.
	/// </summary>
	public void ResetButtons()
	{
		mCashExternalChargeButton.transform.localPosition = new Vector3(-188f, -151.5f, 0f);

		UILocalize componentInChildren = mCashExternalChargeButton.GetComponentInChildren<UILocalize>();
		componentInChildren.enabled = false;

		int max = Util_ServerValue.show_ad_max;
		int remain = max - Util_ServerValue.show_ad_count;

		UILabel componentInChild1 = mCashExternalChargeButton.GetComponentInChildren<UILabel>();
		componentInChild1.text = LangConf.GetText("AdvertiseButtonText") + " " + remain + "/" + max;
		componentInChild1.transform.localScale = new Vector3(19f, 19f, 1f);
	}

	/// <summary>
	/// Static, so one pending reward request blocks others from every instance until an RPC handler
	/// clears it.
	/// </summary>
	static bool in_progress = false;
	/// <summary>
	/// Waits a frame first. If no ad was shown or a reward is pending, it only refreshes the label.
	/// Otherwise it sets in_progress and sends ShowAdReward behind the loading wait. Both handlers
	/// hide the wait, refresh the label and clear the flag; the success handler also shows the
	/// reward dialog.
	/// </summary>
	public System.Collections.IEnumerator AdReward(bool ad_shown)
	{
		yield return null;
		if (!ad_shown || in_progress)
		{
			ResetButtons();
			yield break;
		}
		in_progress = true;
		yield return null;

		Util.ShowLoadingWait(true);
		ShowAdReward snd = new ShowAdReward("video-sample");
		Util.RPC_Send(snd,
				new RPCHandlers(delegate(object req, RPCClient client)
				{
					Util.ShowLoadingWait(false);

					ResetButtons();
					Helper.View.Modal.ShowSimpleAsk("AdvertiseRewardedText", "cash-1", "cash", null, null);
					in_progress = false;
				},
				delegate(object req, RPCClient client)
				{
					Util.ShowLoadingWait(false);
					ResetButtons();
					in_progress = false;
				}
				));
		yield return null;
	}
	/// <summary>
	/// Picks the category key from the market setting; the app01 market overrides the default. The
	/// lookup into productCategories must find the key.
	/// </summary>
	public static JsonProductCategory cashProductCategory
	{
		get
		{
			string catname = "cash";
			catname = "google-play-cash";

			if (ContentsConfig.use_app01_market) catname = "app01-cash";
			
			JsonProductCategory productCategory = Mode.meta.productCategories[catname];
			return productCategory;
		}
	}
	/// <summary>
	/// count2 numbers the row names. It also advances for skipped purchased "once" items and
	/// expired sales, but not for hidden periodic or disabled products. For products A, B
	/// (expired), C the rows are CashItem_00 and CashItem_02.
	/// </summary>
	private void AddCashItems()
	{
		bool show_select = true;

		int count2 = 0;
		
		System.DateTime now = System.DateTime.Now;
		
		foreach (string product2 in cashProductCategory.products)
		{
			JsonProductType jpt = Mode.meta.productTypes[product2];
			// Periodic-cash products are hidden while more than 3 periodic payments remain.
			if (jpt.id.Contains("30daybonds"))
			{
				int remainCount = Util_ServerValue.PeriodicCashRemainCount;
				if (remainCount > 3)
				{
					continue;
				}
			}

			if (jpt.disabled) continue;

			// A "once" product the player already bought gets no row.
			if (jpt.option.IndexOf("once") >= 0 && Helper.View.HasPurchased(product2))
			{
				count2++;
			}
			else
			{
				// A date with no ":" parses to midnight, so AddDays(1) keeps the sale open through
				// that whole day; a value with a time is used as given. An unparsable date throws
				// out of AddCashItems and so out of Start.
				if (!string.IsNullOrEmpty(jpt.salesEndDate) && jpt.isDateOnly)
				{
					System.DateTime saleEndDate = System.DateTime.Parse(jpt.salesEndDate);
					if (jpt.salesEndDate.IndexOf(":") < 0)
					{
						saleEndDate = saleEndDate.AddDays(1);
					}

					if (now > saleEndDate)
					{
						count2++;
						continue;
					}
				}
				UnityEngine.GameObject obj = base.AddPrefab(Grid.gameObject, CashItemPrefab, string.Format("CashItem_{0:d2}", count2));
				cash_item_button item_button = obj.GetComponent<cash_item_button>();
				item_button.Owner = this;
				item_button.SetProduct(jpt);

				UICheckbox cb = item_button.GetComponent<UICheckbox>();

				// Rooting every checkbox at the grid makes the rows one radio group, so at most
				// one stays checked for GetCheckButton.
				if (null != cb)
					cb.radioButtonRoot = Grid.transform;

				// Only the first row flagged as a sale is preselected; if none is, nothing starts
				// checked and CashCharge returns without buying.
				if (show_select && item_button.isSale)
				{
					show_select = false;
					item_button.Check_Select.isChecked = true;
				}
				count2++;
			}
		}
		// Lays out the rows just added.
		Grid.Reposition();
	}



	void Update() { }

	void LateUpdate() 
	{ 
		if (applyStretch)
		{
			StartCoroutine(ApplyStretch());
			applyStretch = false;
		}
	}

	/// <summary>
	/// Waits one more frame before stretching the view around the grid.
	/// </summary>
	IEnumerator ApplyStretch()
	{
		yield return null;
		UIHelper.StretchGrid(dragPanelObject, Grid.gameObject, stretchedView, pivotLeftTop, pivotRightBottom);
	}

	#endregion
	#region Methods
	public void Close()
	{
		NGUITools.Destroy(gameObject);
	}

	/// <summary>
	/// Returns the first checked row in child order, or null when none is checked or no child has
	/// the component.
	/// </summary>
	cash_item_button GetCheckButton()
	{
		int childCount = Grid.transform.childCount;
		for (int index = 0; index < childCount; ++index)
		{
			UnityEngine.Transform child = Grid.transform.GetChild(index);
			cash_item_button btn = child.GetComponent<cash_item_button>();
			if (btn != null && btn.Check_Select.isChecked)
			{
				return btn;
			}
		}

		return null;
	}
	#endregion
	#region External BH3

	/// <summary>
	/// Set when the external store page is opened, and read when the app resumes.
	/// </summary>
	private bool clickedExternalCharge = false;
	public void CashExternalCharge()
	{
		clickedExternalCharge = true;
		Application.OpenURL(Util_ServerValue.GetConfig("external_cash_charge_url_android", "http://store.example/Store.aspx?game=WSA"));
	}

	/// <summary>
	/// On resume after the external store, it sends a verify request with a fixed receipt and the
	/// current cash. If the player's force is not loaded yet, the flag stays set and the check
	/// waits for the next resume. A failed request shows the delay notice.
	/// </summary>
	void OnApplicationPause(bool pauseStatus)
	{
		if (!pauseStatus && clickedExternalCharge)
		{
			if (Mode.abs_me != null && Mode.abs_me.force != null)
			{
				clickedExternalCharge = false;
				string receipt = "{ \"id\":\"warstory\" }";

				PmangVerifyPurchase request = new PmangVerifyPurchase(receipt);
				request.currentCash = Mode.abs_me.force.cash;
				Util.RPC_Send(request,
					new RPCHandlers(
						delegate(object req, RPCClient client)
						{
							PmangVerifyPurchase r = (PmangVerifyPurchase)req;
							if (r == null)
							{
								Debug.Log("request is null");
								return;
							}
							if (r.response == null)
							{
								Debug.Log("response is null");
								return;
							}
						},
						delegate(object req, RPCClient client)
						{
							PmangVerifyPurchase r = (PmangVerifyPurchase)req;
							Debug.LogError(r.error);
							Util.StartCoroutine(ShowBillingDelayMessageBox(receipt));
						}
					)
				);
			}
		}
	}

	/// <summary>
	/// Does nothing for amounts of zero or less. Dialog errors are logged only when debug logging
	/// is on.
	/// </summary>
	public static System.Collections.IEnumerator ShowWebBillingMessageBox(int chargeAmount)
	{
		if (chargeAmount <= 0) yield break;
		try
		{
			Helper.View.Modal.ShowBillingNoticeDialog(true, LangConf.GetText("text_cash_charge_ok_notice"),
					string.Format(LangConf.GetText("text_web_billing_order_ok"), chargeAmount),
					LangConf.GetText("text_cash_charge_thanks"));
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog) Debug.LogError(e.Message);
		}
		yield return null;
	}

	/// <summary>
	/// Shows a notice only when the store product id resolves to a cash item name. Purchases older
	/// than an hour get the message with the time: a purchase 7200 seconds ago exceeds 3600 and
	/// shows purchase_time.
	/// </summary>
	private static System.Collections.IEnumerator ShowBillingMessageBox(string receipt, Billing.PmangPlus.JsonPayment payment)
	{
		if (string.IsNullOrEmpty(receipt)) 
		{
			Debug.Log("receipt is null or empty");
			yield break;
		}
		if (payment == null) yield break;
		try
		{
			string product_name = string.Empty;

			string purchase_time = string.Empty;

			// The 1-second default keeps a purchase time at or after now on the no-time message.
			TimeSpan time_diff = new TimeSpan(0, 0, 1);
			
			if (payment != null && payment.purchase != null)
			{
				JsonProductType jpt = GetCashItem(payment.purchase.store_inapp_id);
				if (jpt != null)
				{
					product_name = jpt.name;
				}
				DateTime dt = Util.FromUnixTime_Seconds(payment.purchase.transaction_date).ToLocalTime();
				if (dt < DateTime.Now)
				{
					time_diff = (DateTime.Now - dt);
				}
				purchase_time = dt.ToString();
			}

			if (!string.IsNullOrEmpty(product_name))
			{
				if (60 * 60 < time_diff.TotalSeconds)
				{
					Helper.View.Modal.ShowBillingNoticeDialog(true, LangConf.GetText("text_cash_charge_ok_notice"),
							string.Format(LangConf.GetText("text_billing_order_ok"), purchase_time, product_name),
							LangConf.GetText("text_cash_charge_thanks"));
				}
				else
				{
					Helper.View.Modal.ShowBillingNoticeDialog(true, LangConf.GetText("text_cash_charge_ok_notice"),
							string.Format(LangConf.GetText("text_billing_order_ok_notime"), product_name),
							LangConf.GetText("text_cash_charge_thanks"));
				}
			}
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog) Debug.LogError(e.Message);
		}
		yield return null;
	}

	public static System.Collections.IEnumerator ShowBillingDelayMessageBox(string receipt)
	{
		if (string.IsNullOrEmpty(receipt)) yield break;
		try
		{
			Helper.View.Modal.ShowBillingNoticeDialog(true, LangConf.GetText("text_cash_charge_delay_notice"),
				LangConf.GetText("text_billing_order_delay"),
				LangConf.GetText("text_cash_charge_thanks"));
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog) Debug.LogError(e.Message);
		}
		yield return null;
	}
	#endregion

	#region External Billing
	
	/// <summary>
	/// Guards run in order: app01 route, billing support, pending store purchases, the in-progress
	/// flag, then a checked row; each failure returns before Close. The support check's exception
	/// is swallowed and the purchase continues. The flag is set before the store call, and cleared
	/// here only if that call throws; otherwise OnBillingOK or OnBillingError clears it.
	/// </summary>
	public void CashCharge()
	{
		if (ContentsConfig.use_app01_market)
		{
			CashChargeThroughAPP01();
			return;
		}

		try
		{
			if (!ExternalAPIModule.isBillingSupported)
			{
				Util.ShowMessageBox(LangConf.GetText("text_billing_not_supported"));
				return;
			}
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog) Debug.LogError(e.Message);
		}

		Debug.Log("------------------- CashCharge");

		// 스토어내 미처리 재화구매가 남아 있을 경우 재화구매 시도 중지
		if (SecureBilling.inPreProcess())
		{
			Util.ShowMessageBox(LangConf.GetText("text_billing_check_in_progress"));
			return;
		}

		if (cashChargeInProgress)
		{
			Util.ShowMessageBox(LangConf.GetText("text_billing_already_in_progress"));
			return;
		}

		JsonProductType jpt = null;

		try
		{
			cash_item_button button = this.GetCheckButton();
			if (button != null)
			{
				jpt = button.jpt_;
				Util.LogToServer("IABPurchaseProduct() : " + jpt.id);
			}
			else
			{
				return;
			}
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog) Debug.LogError(e.Message);
		}

		cashChargeInProgress = true;

		try
		{
			if (jpt != null)
			{
				// Request id is the whole seconds since startup plus the local date and time:
				// 125.7 seconds gives a "125-" prefix.
				String requestId = string.Format("{0}-{1}", (int)Time.realtimeSinceStartup, DateTime.Now.ToString("yyyyMMdd-HHmmss"));
				BaseExternalAPICaller.IABPurchaseProduct(jpt.id, requestId); // 현금구매
			}
		}
		catch (Exception e)
		{
			cashChargeInProgress = false;
			if (DebugHelper.enableLog) Debug.LogError(e.Message);
		}

		Close();
	}
	#endregion

	#region Billing : Google Play Billing
	/// <summary>
	/// Static, so it spans modal instances; the billing callbacks reset it after the server
	/// answers.
	/// </summary>
	public static bool cashChargeInProgress = false;

	/// <summary>
	/// Order cache keyed by orderId. ExternalCashChargeProcess fills it so server results can be
	/// mapped back to the product and purchase time.
	/// </summary>
	private static Dictionary<string, Billing.GooglePlay.JsonOrder> BillingOrders
		= new Dictionary<string, Billing.GooglePlay.JsonOrder>();

	/// <summary>
	/// Needs "signedData" and "signature" in h. A missing key or bad JSON is logged and nothing is
	/// sent. The order is cached and the start notification is shown before the receipt RPC, whose
	/// target list holds just this order id.
	/// </summary>
	public static void ExternalCashChargeProcess(Hashtable h)
	{
		string signedData = string.Empty;
		string signature = string.Empty;
		List<string> targets = new List<string>();
		try
		{
			//Json 파싱
			signedData = h["signedData"].ToString();
			signature = h["signature"].ToString();
			Hashtable trh = UT.JSON.Parser.ParseJSON(signedData);
			Billing.GooglePlay.JsonOrder jo;
			Billing.GooglePlay.JSON.Loader.Parse(trh, out jo);

			UpdateBillingOrder(jo);

			string title = LangConf.GetText("text_notification_cash_charge");
			string descript = LangConf.GetText("text_notification_cash_charge_start");
			Util.AddNotification(title, descript);

			Util.LogToServer("Send Purchase To Server Started : " + jo.orderId);

			targets.Add(jo.orderId);

		}
		catch (Exception e)
		{
			Util.LogToServer("Error While get data from Hashtable");
			if (DebugHelper.enableLog) Debug.LogError(e.Message);
			return;
		}

		try
		{
			//영수증 생성
			string receipt = InAppPurchase.CreateGooglePlayReceipt(signedData, signature);

			InAppPurchase request = new InAppPurchase(receipt);
			request._target = targets;

			Util.RPC_Send(request,
				new RPCHandlers(OnBillingOK, OnBillingError)
			);
		}
		catch (Exception e)
		{
			Util.LogToServer("Error While get receipt & Purchase Sending");
			if (DebugHelper.enableLog) Debug.LogError(e.Message);
		}
	}

	/// <summary>
	/// Waits a frame and applies the returned force. It starts the dialog sequence, which runs
	/// alongside the rest. It then notifies per order, confirms every returned order as a pending
	/// purchase and finally clears cashChargeInProgress. Each try block is separate, so a throw in
	/// the notification loop skips its remaining orders but confirmation still runs.
	/// </summary>
	private static System.Collections.IEnumerator OnBillingOK(object req, RPCClient client)
	{
		yield return null;

		InAppPurchase iap = (InAppPurchase)req;

		try
		{
			Helper.Net.update_force(iap.response.force);
			Helper.View.RefreshCashEventButton();
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog) Debug.LogError(e.Message);
		}

		try
		{
			Util.StartCoroutine(ShowBillingMessageBox(iap.response.orders));

			foreach (JsonOrder jo in iap.response.orders)
			{
				WarstoryBillingGuard.OrderCompleted(jo.id, jo.status);

				Util.LogToServer("Send Purchase To Server Completed : " + jo.id + " / " + jo.status);
				
				string status = "text_billing_status_unknown";
				// An unlisted status keeps the unknown-status text key.
				switch (jo.status) 
				{
					case "ok":			status = "text_billing_status_ok"; 			break;
					case "canceled" :	status = "text_billing_status_canceled"; 	break;
					case "refunded" :	status = "text_billing_status_refunded"; 	break;
					case "expired" :	status = "text_billing_status_expired"; 	break;
					case "update":		status = "text_billing_status_update";		break;
				}

				// Orders cached by ExternalCashChargeProcess get a product-named notice.
				// CheckPayment runs even when the product lookup returned null.
				Billing.GooglePlay.JsonOrder gjo = GetBillingOrder(jo.id);
				if (gjo != null)
				{
					JsonProductType jpt = GetCashItem(gjo.productId);
					if (jpt != null)
					{
						Util.AddNotification(jpt.name, LangConf.GetText(status));
					}
					FenrevioModule.CheckPayment(jpt);
				}
				else
				{
					// Server orders with no cached store order get no notice for "update". "ok"
					// plays the cash sound, and any other status plays the notification sound.
					if ("update" == jo.status) continue;

					if ("ok" == jo.status)
					{
						SFXTable.Play(SFX.CASH_UP);
						string title = LangConf.GetText("text_notification_cash_charge");
						string desc = LangConf.GetText("text_notification_cash_charge_desc");
						Util.AddNotification(title, desc);
					}
					else
					{
						SFXTable.Play(SFX.NOTIFICATION);
						Util.AddNotification(LangConf.GetText("text_cash"), LangConf.GetText(status));
					}
				}
			}
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog) Debug.LogError(e.Message);
		}

		try
		{
			foreach (JsonOrder jo in iap.response.orders)
			{
				BaseExternalAPICaller.IABConfirmPendingPurchase(jo.id);
				Util.LogToServer("IABConfirmPendingPurchase() : " + jo.id);
			}
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog) Debug.LogError(e.Message);
		}

		cashChargeInProgress = false;
	}

	/// <summary>
	/// Shows the verify-error notice and logs the server error. An "AuthError" marks the session
	/// expired. The flag is cleared even if this handler throws.
	/// </summary>
	private static System.Collections.IEnumerator OnBillingError(object req, RPCClient client)
	{
		yield return null;

		try
		{
			SFXTable.Play(SFX.CASH_UP);

			string title = LangConf.GetText("text_notification_cash_charge");
			string desc = LangConf.GetText("text_cash_charge_verify_error");
			Util.AddNotification(title, desc);

			InAppPurchase iap = (InAppPurchase)req;
			Util.LogToServer(string.Format("Send Purchase To Server Error [{0} / {1}] {2}",
				iap.error.type, iap.error.code, iap.error.message));

			if ("AuthError" == iap.error.type)
			{
				WarstoryBillingGuard.SessionExpired = true;
			}
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog) Debug.LogError(e.Message);
		}

		cashChargeInProgress = false;
	}

	/// <summary>
	/// Shows orders one at a time. After each, it polls every 0.5 seconds until no object named
	/// BillingNoticeDialog exists, so a dialog opened by the next order waits for the previous one.
	/// "ok" is shown only when the server setting allows, "canceled" always, and other statuses
	/// show nothing.
	/// </summary>
	public static System.Collections.IEnumerator ShowBillingMessageBox(JsonOrder[] orders)
	{
		if (orders == null) yield break;
		foreach (JsonOrder order in orders)
		{
			try
			{
				Billing.GooglePlay.JsonOrder gjo = GetBillingOrder(order.id);

				string product_name = string.Empty;

				string purchase_time = string.Empty;

				TimeSpan time_diff = new TimeSpan(0, 0, 1);

				if (gjo != null)
				{
					JsonProductType jpt = GetCashItem(gjo.productId);
					if (jpt != null)
					{
						product_name = jpt.name;
					}
					DateTime dt = Util.FromUnixTime(gjo.purchaseTime).ToLocalTime();
					if (dt < DateTime.Now)
					{
						time_diff = (DateTime.Now - dt);
					}
					purchase_time = dt.ToString();
				}

				if ("ok" == order.status)
				{
					// 결제완료시 정상 처리 후 결과 알림 출력 OFF
					if (Util_ServerValue.show_billing_notice())
					{
						// Same one-hour rule as the receipt overload: older purchases include the
						// time, while unknown or future times use the no-time text.
						if (60 * 60 < time_diff.TotalSeconds)
						{
							Helper.View.Modal.ShowBillingNoticeDialog(true, LangConf.GetText("text_cash_charge_ok_notice"),
								string.Format(LangConf.GetText("text_billing_order_ok"), purchase_time, product_name),
								LangConf.GetText("text_cash_charge_thanks"));
						}
						else
						{
							Helper.View.Modal.ShowBillingNoticeDialog(true, LangConf.GetText("text_cash_charge_ok_notice"),
								string.Format(LangConf.GetText("text_billing_order_ok_notime"), product_name),
								LangConf.GetText("text_cash_charge_thanks"));
						}
					}
				}
				else if ("canceled" == order.status)
				{
					// 결제취소시 알림 출력
					Helper.View.Modal.ShowBillingNoticeDialog(false, LangConf.GetText("text_cash_charge_cancel_notice"),
						string.Format(LangConf.GetText("text_billing_order_cancel"), purchase_time, product_name),
						LangConf.GetText("text_cash_charge_alarm"));
				}
			}
			catch (Exception e)
			{
				if (DebugHelper.enableLog) Debug.LogError(e.Message);
			}

			while (true)
			{
				GameObject askDlg = GameObject.Find("BillingNoticeDialog");
				if (null == askDlg) break;
				yield return new WaitForSeconds(0.5f);
			}
			yield return null;
		}
	}

	/// <summary>
	/// Insert or replace; a later order with the same orderId overwrites the earlier one.
	/// </summary>
	public static void UpdateBillingOrder(Billing.GooglePlay.JsonOrder jo)
	{
		if (BillingOrders.ContainsKey(jo.orderId))
		{
			BillingOrders[jo.orderId] = jo;
		}
		else
		{
			BillingOrders.Add(jo.orderId, jo);
		}
	}

	/// <summary>
	/// Returns null for unknown ids; a null id throws from ContainsKey.
	/// </summary>
	public static Billing.GooglePlay.JsonOrder GetBillingOrder(string orderid)
	{
		if (BillingOrders.ContainsKey(orderid))
		{
			return BillingOrders[orderid];
		}
		else
		{
			return null;
		}
	}

	#endregion

	#region Cash Common
	/// <summary>
	/// Linear search of the google-play-cash list; returns null when the id is not listed there,
	/// whichever market is active.
	/// </summary>
	public static JsonProductType GetCashItem(string billing_productid)
	{
		string catname = "google-play-cash";
		catname = "google-play-cash";

		JsonProductCategory productCategory2 = Mode.meta.productCategories[catname];
		foreach (string idx in productCategory2.products)
		{
			if (idx == billing_productid)
			{
				return Mode.meta.productTypes[idx];
			}
		}
		return null;
	}
	#endregion

	#region APP01

	/// <summary>
	/// Unlike CashCharge, this sets no in-progress flag and does not close the modal; with no
	/// checked row it does nothing.
	/// </summary>
	private void CashChargeThroughAPP01()
	{
		JsonProductType jpt = null;

		try
		{
			cash_item_button button = this.GetCheckButton();
			if (button != null)
			{
				jpt = button.jpt_;
				BaseExternalAPICaller.PurchaseProductInCustomMarket(jpt);
			}
		}
		catch (Exception e)
		{
			Debug.LogError(e.ToString());
		}
	}

	#endregion
}
/// <summary>
/// Click handler on the combat-start modal; combatIssue must have its combat type set before a
/// click.
/// </summary>
public class _StartCombatHandler : UI.ClickHandler<_modal_combat_start>
{
	public UT.CombatIssue combatIssue = new UT.CombatIssue();

	/// <summary>
	/// Unit count and group energy are checked only for a new mission; a continued mission skips to
	/// the cost checks. The group energy check runs only when the group type is found, and offers
	/// the shop. Fuel and supply are checked only when either is required. A boss combat is blocked
	/// while leadership exceeds its max, and otherwise needs a confirmation before it starts.
	/// </summary>
	protected override System.Collections.IEnumerator OnClickTarget() 
	{
		if (!Owner.continueMission)
		{
			if (Util.GetUnitCount(false) == 0) // 통상전 가능 유닛 갯수
			{
				if (DebugHelper.enableLog) Debug.Log("No Unit!");
				SFXTable.Play(SFX.TOO_BAD_2);

				Helper.View.Modal.ShowSimpleConfirm("text_dont_have_training_ground_unit");
				yield break ;
			}

			string combatGroupType = combatIssue.JCombatType.combat_group_type;

			JsonCombatGroupType combatGroup;
			if (Mode.meta.combatGroupTypes.TryGetValue(combatGroupType, out combatGroup))
			{
				if (Mode.abs_me.force.energy.current < combatGroup.energy)
				{
					if (DebugHelper.enableLog) Debug.Log("No Energy!");
					SFXTable.Play(SFX.TOO_BAD_2);

					Helper.View.Modal.ShowSimpleAsk(
						string.Format(LangConf.GetText("not_enough_energy_to_start_combat_buy"), combatGroup.energy),
						"icon_energy","energy",
						delegate()
						{
							Util.CloseAllDialog();
							Util.PopupShopDialog(0);
						},
						null
					);

					yield break ;
				}
			}
		}

		if (combatIssue.JCombatType.combat_cost != null)
		{
			int required_fuel = combatIssue.JCombatType.combat_cost.fuel;
			int required_supply = combatIssue.JCombatType.combat_cost.supply;

			if (required_fuel > 0 || required_supply > 0)
			{
				if (Mode.abs_me.force.fuel < required_fuel || Mode.abs_me.force.supply < required_supply)
				{
					SFXTable.Play(SFX.TOO_BAD_2);

					Helper.View.Modal.ShowSimpleConfirm("text_dont_have_combat_cost");
					yield break;
				}
			}

			int required_energy = combatIssue.JCombatType.combat_cost.energy;
			if (Mode.abs_me.force.energy.current < required_energy)
			{
				SFXTable.Play(SFX.TOO_BAD_2);

				Helper.View.Modal.ShowSimpleConfirm(
					string.Format(LangConf.GetText("not_enough_energy_to_start_combat"), required_energy));
				yield break;
			}
		}
		
		if (combatIssue.JCombatType.category == "boss")
		{
			// 리더쉽 오버디폴트 시 입장 불가능
			if (Mode.abs_me.force.leadership > Mode.abs_me.force.leadership_max)
			{
				string guideText = LangConf.GetText("text_guide_combat_overflow_leadership_max");
				
				Util.AddGuidePanel(guideText, Util.GetUnitIcon());
				
				yield break ;
			}
			
			Helper.View.Modal.ShowSimpleAsk(
					"text_boss_combat_one_time_warning",
					"icon_unit_revive","boss",
					delegate()
					{
						// Difficulty is copied at confirmation time, so the modal's current
						// setting is used.
						combatIssue.adjustDifficulty = Owner.mDifficulty ;
						Util.StartCoroutine(CO_PrepareStartCombat(combatIssue, Owner));
					},
					delegate ()
					{
						
					}
					);
					
		}
		else
		{
			// Passes the easy flag to the operation map before starting.
			_dialog_operation_map_Anchor.isEasy = Owner.isEasy;
		
			Util.StartCoroutine(CO_PrepareStartCombat(combatIssue, Owner));
		}
	}

	/// <summary>
	/// An in-progress total war with a last wave, while no specific combat is set, starts the next
	/// wave instead: last wave 3 starts wave 4 of the same group. With no next wave it falls
	/// through to a normal start. It saves the combat type id, starts the load, waits 0.2 seconds
	/// and destroys this modal and the operation map.
	/// </summary>
	public static System.Collections.IEnumerator CO_PrepareStartCombat(UT.CombatIssue _combatIssue, _modal_combat_start owner)
	{
		// TotalWar 처리
		JsonTotalWar totalWar = DefenseHelper.getTotalWarInProgress();
		
		if (totalWar != null && ! string.IsNullOrEmpty(totalWar.last_wave) && (_combatIssue.JCombat == null) )
		{
			JsonCombatType combatType = UT.CombatHelper.GetCombatTypeById(totalWar.last_wave);
			if ( combatType != null )
			{
				JsonCombatType nextWaveCombatType = DefenseHelper.getTotalWarCombatType(combatType.combat_group_type, combatType.wave + 1);
	
				if ( nextWaveCombatType != null )
				{
					DefenseHelper.StartDefense(nextWaveCombatType.id, true);
					yield break ;
				}
			}
		}
		
		if (_combatIssue.JCombatType != null)
		{
			PlayerPrefs.SetString("LastCombatType", _combatIssue.JCombatType.id);
		}
		
		// CO_StartCombat only launches the battlefield loader and yields one frame, so this wait
		// does not cover the load itself.
		yield return Util.StartCoroutine(CO_StartCombat(_combatIssue));

		yield return new WaitForSeconds(0.2f);
		
		try
		{
			if (owner != null)
			{
				NGUITools.Destroy(owner.gameObject);
			}
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog) Debug.LogWarning(e);
		}

		try
		{
			NGUITools.Destroy(GameObject.Find("dialog_operation_map_Anchor"));
		}
		catch (Exception e)
		{
			if (DebugHelper.enableLog) Debug.LogWarning(e);
		}
	}

	public static System.Collections.IEnumerator CO_StartCombat(UT.CombatIssue _combatIssue)
	{
		if (DebugHelper.enableLog) Debug.Log("Start Combat");

		Util.StartCoroutine(WarcloudApp.Main.Script.CO_LoadBattlefield(_combatIssue));

		yield return null;
	}
}
/// <summary>
/// Click only waits one frame; no energy purchase happens here.
/// </summary>
public class _BuyEnergyHandler : UI.ClickHandler<_modal_combat_start> 
{
	protected override System.Collections.IEnumerator OnClickTarget() 
	{
		yield return null;
	}
}
