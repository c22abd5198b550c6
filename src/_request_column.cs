/*
 * Displays one incoming request, such as a gift, invite, corps message or help request, and sends
 * the player's answer to the server. The caller assigns mJsonAppRequest before Start runs. Start
 * wires the accept, reject and scout buttons to click handlers and lays out the row through
 * UpdateLayout, which picks face, background and one of three display styles by category. The
 * button handlers lead to AcceptRequest, RejectRequest or Scout; the first two may ask for
 * confirmation and then send an AcceptRequest RPC with a cancel flag. Both reply handlers reload
 * the request dialog's list and hide the loading indicator.
 */
using UnityEngine;
using UI;

public class _request_column : ScriptBase
{
	public UISprite bgSprite;
	public WWWTexture FaceTexture;
	public GameObject AcceptButton;
	public GameObject RejectButton;
	public GameObject ScoutButton;
	public UISprite Icon;
	public UILabel Name;
	public UILabel Title;
	public UILabel Label_Gift;
	public GameObject Pos_AcceptButtonOnly;
	/// <summary>
	/// Must be assigned before Start for the layout to be built; AcceptRequest, RejectRequest and
	/// Scout read it without a null check, while Request_AcceptRequest returns early on null.
	/// </summary>
	public JsonAppRequest mJsonAppRequest = null;

	void Start()
	{
		// AcceptButton is required; RejectButton and ScoutButton may be absent from the prefab.
		ClickHandler<_request_column>.AttachScript<_AcceptRequest>(AcceptButton, this);
		if (RejectButton != null)
		{
			ClickHandler<_request_column>.AttachScript<_RejectRequest>(RejectButton, this);
		}
		if (ScoutButton != null)
		{
			ClickHandler<_request_column>.AttachScript<_ScoutRequest>(ScoutButton, this);
		}

		// Without a request the row keeps the prefab's default look.
		if (mJsonAppRequest != null)
		{
			UpdateLayout(mJsonAppRequest);
		}
	}

	void Update()
	{

	}

	public void OnClick()
	{

	}
	/// <summary>
	/// Decides whether to confirm before sending: a free-gift whose product type is a package lists
	/// its contents and waits for yes, and an invite asks and sends accept on yes and cancel on no.
	/// Every other category, including a free-gift whose product is not a package or is not found,
	/// is sent at once.
	/// </summary>
	public void AcceptRequest()
	{
		if (mJsonAppRequest.category == "free-gift")
		{
			string prodtype = mJsonAppRequest.data;
			JsonProductType jpt;
			if (Mode.meta.productTypes.TryGetValue(prodtype, out jpt) && jpt.isPackage)
			{
				string goodsNames = jpt.GetPackageItemNames();
				string multiLineFormat = LangConf.GetText("ReceivePackageGiftAsk");
				string ask = string.Format(multiLineFormat, jpt.name, goodsNames);
				Helper.View.Modal.ShowSimpleAsk(ask, jpt.sprite, string.Empty,
										   () => { this.Request_AcceptRequest(false); },
										   () => { });
				return;
			}
		}
		else if (mJsonAppRequest.category == "invite")
		{
			// For invites the no button still sends the request, with cancel true, so the OK
			// handler removes it from the local list as well.
			Helper.View.Modal.ShowSimpleAsk("AcceptInviteRequest", string.Empty, string.Empty,
									   () => { Request_AcceptRequest(false); },
									   () => { Request_AcceptRequest(true); });
			return;
		}

		Request_AcceptRequest(false);
	}

	/// <summary>
	/// Sends the accept or cancel RPC for the current request and keeps a loading indicator up
	/// until one of the two handlers runs.
	/// </summary>
	public void Request_AcceptRequest(bool cancel)
	{
		if (DebugHelper.enableLog)
		{
			Debug.Log("OnClick");
		}

		// This return happens before the indicator is shown, so there is nothing to hide.
		if (mJsonAppRequest == null)
		{
			return;
		}
		Util.ShowLoadingWait(true);

		AcceptRequest request = new AcceptRequest(mJsonAppRequest.id, cancel);
		Util.RPC_Send(request, new RPCHandlers(new Delegate.MyOKHandler((object req, RPCClient client) =>
		{
			AcceptRequest accept_request = (AcceptRequest)req;
			try
			{
				// Local force data is updated and the answered request removed before the
				// category-specific follow-up below.
				Helper.Net.update_force(accept_request.response.force);
				Mode.abs_me.apprequests.remove(mJsonAppRequest.id);
				if (mJsonAppRequest.category == "free-gift")
				{
					string description = string.Empty;
					string title, sub_description, prodtype;
					JsonProductType jpt;
					title = LangConf.GetText("text_notification_gift");
					sub_description = string.Empty;
					prodtype = mJsonAppRequest.data;
					// For an unknown product type, description stays empty and jpt stays null;
					// DropAppliedItems then does nothing.
					if (Mode.meta.productTypes.TryGetValue(prodtype, out jpt))
					{
						description = jpt.name;
						// Products that go to the inventory get their own notification text; the
						// rest fall back to the generic gift text below.
						if (jpt.hasInventoryItem)
						{
							sub_description = string.Format(LangConf.GetText("text_notification_gift_receive_inventory"), description);
						}
					}
					//mystery-box,red-box,gift-box 는 개봉시나리오 진행
					//24810 Red 박스 개봉
					//23743 이벤트 상자 개봉
					if (prodtype == "mystery-box"
						|| prodtype == "red-box"
						|| prodtype == "gift-box")
					{
						Helper.View.PopupMysteryBoxDialog(prodtype, true, MysteryBoxDialog.RepeatMode.None);
					}
					else
					{
						// The generic gift text is used only when no inventory text was set.
						if (string.IsNullOrEmpty(sub_description))
						{
							sub_description = string.Format(LangConf.GetText("text_notification_gift_receive"), description);
						}
						Util.AddNotification(title, sub_description);
						DropAppliedItems(jpt);
					}
				}
				else if (mJsonAppRequest.category == "invite")
				{
					// A cancelled invite shows no notification but still merges any returned
					// neighbors and marks the friend list dirty.
					if (!cancel)
					{
						Util.AddNotification(LangConf.GetText("text_notification"), LangConf.GetText("text_notification_added_new_friend"));
					}
					var neighborList = accept_request.response.neighbors;
					if (neighborList != null)
					{
						foreach (var jn in neighborList)
						{
							if (Mode.abs_me != null && Mode.abs_me.neighbors != null)
							{
								Mode.abs_me.neighbors.update(jn.id, jn);
							}
						}
					}
					ExternalAPIModule.SetFriendListDirty();
				}
				else if (mJsonAppRequest.category == "join-corps")
				{
					if (!cancel)
					{
						// When the player's corps id is known, that corps' cached data is cleared
						// so it is not read from the old cache.
						if (!string.IsNullOrEmpty(CorpsHelper.GetMyCorpsId()))
						{
							CorpsHelper.ClearCache(CorpsHelper.GetMyCorpsId());
						}
						StatisticsHelper.FireEvent_Coalition_Join();
					}
				}
				else if (mJsonAppRequest.category == "deny-join-corps")
				{
					// Answering a corps denial resets the corps join cool-down to zero.
					Mode.abs_me.account.kakao.corps_join_cooltime = 0;
				}

				//Kakao 우편함 갱신
				_dialog_requests_Anchor dg = WarcloudApp.BC.UI.Requests.GetComponent<_dialog_requests_Anchor>();
				// If the requests dialog or its component is missing, the resulting exception
				// lands in the catch below; the loading indicator is hidden after the try either
				// way.
				dg.LoadRequests();
			}
			catch (System.Exception e)
			{
				if (DebugHelper.enableLog)
				{
					Debug.LogWarning(e);
				}
			}
			Util.ShowLoadingWait(false);
		}),
		new Delegate.MyErrorHandler((object req, RPCClient client) =>
		{
			AcceptRequest accept_request = (AcceptRequest)req;
			// Only GameError replies get a message box, picked by the exact server message; any
			// unmatched GameError message shows the generic corps error.
			if (accept_request.error != null && accept_request.error.type == "GameError")
			{
				if (accept_request.error.message == "corps member is full")
				{
					Util.ShowMessageBox(LangConf.GetText("corps_cannot_accept_request_due_to_full"));
				}
				else if (accept_request.error.message == "already member")
				{
					Util.ShowMessageBox(LangConf.GetText("corps_cannot_accept_request_due_to_already_member"));
				}
				else if (accept_request.error.message == "not member" || accept_request.error.message == "no corps found")
				{
					Util.ShowMessageBox(LangConf.GetText("corps_error_no_such_corps"));
				}
				else if (accept_request.error.message == "force not found")
				{
					Util.ShowMessageBox(LangConf.GetText("corps_error_not_commander_to_accept"));
				}
				else
				{
					Util.ShowMessageBox(LangConf.GetText("corps_unknown_error"));
				}
			}
			try
			{
				// The list is reloaded on error as well, with every link on the path checked for
				// null first.
				if (WarcloudApp.BC != null && WarcloudApp.BC.UI != null && WarcloudApp.BC.UI.Requests != null)
				{
					_dialog_requests_Anchor dra = WarcloudApp.BC.UI.Requests.GetComponent<_dialog_requests_Anchor>();
					if (dra != null)
					{
						dra.LoadRequests();
					}
				}
			}
			catch (System.Exception e)
			{
				if (DebugHelper.enableLog)
				{
					Debug.LogWarning(e);
				}
			}
			Util.ShowLoadingWait(false);
		})));
	}

	/// <summary>
	/// Shows a reward effect on this row for each cash or coin game item in the product; the amount
	/// is the item type's arg parsed as an int times the item count, e.g. arg "100" and count 3
	/// give 300. Other item kinds and categories are skipped.
	/// </summary>
	private void DropAppliedItems(JsonProductType jpt)
	{
		if (jpt != null && jpt.items != null)
		{
			foreach (JsonGenericItem jgi in jpt.items)
			{
				if (jgi.kind == "GameItemType")
				{
					JsonGameItemType jgit;
					if (Mode.meta.gameItemTypes.TryGetValue(jgi.id, out jgit))
					{
						if (jgit.category == "cash" || jgit.category == "coin")
						{
							Util.DisplayReward(jgit.category, gameObject, int.Parse(jgit.arg) * jgi.count);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Only invites can be rejected here; after confirmation the request is sent with cancel true,
	/// and other categories do nothing.
	/// </summary>
	public void RejectRequest()
	{
		if (mJsonAppRequest.category == "invite")
		{
			Helper.View.Modal.ShowSimpleAsk("AskRejectFriendRequest", string.Empty, string.Empty,
									   () => { Request_AcceptRequest(true); },
									   () => { });
		}
	}

	/// <summary>
	/// 우편 데이터 이름을 UI에 설정한다.
	/// </summary>
	private void UpdateLayout(JsonAppRequest _jr)
	{
		// 초상화
		DisplayFace(_jr);

		// 기본 박스
		bgSprite.spriteName = "btn_list2_Normal";

		// 변경에 의한 분류
		if ("add-neighbor" == _jr.category)
		{
			// Style 2 for neighbor and combat help requests: centered title, no icon, a single
			// accept button.
			DisplayStyle2(_jr.user_id, "text_notification_add_neighbor", "text_battle_request_accept");
		}
		else if ("free-gift" == _jr.category)
		{
			// Style 1 for gift and item categories: product icon and name with a single accept
			// button.
			DisplayStyle1(_jr.user_id, _jr.name, _jr.data, "text_notification_free_gift", "text_free_gift_accept");
		}
		else if ("send-back-gift" == _jr.category)
		{
			DisplayStyle1(_jr.user_id, _jr.name, _jr.data, "text_notification_send_back_gift", "text_free_gift_accept");
		}
		else if ("request-item" == _jr.category)
		{
			DisplayStyle1(_jr.user_id, _jr.name, _jr.data, "text_send_back_gift_accept", "text_request_item_accept");
		}
		else if ("help-combat" == _jr.category)
		{
			DisplayStyle2(_jr.user_id, "text_notification_help_combat", "text_battle_request_accept");
		}
		else if ("invite" == _jr.category)
		{
			// Invites get their own background and style 3, the only style that shows the reject
			// button.
			bgSprite.spriteName = "btn_barrackinfo_social_Normal";
			DisplayStyle3(_jr.name, "text_notification_add_neighbor_format", "text_battle_request_accept");
		}
		else if ("join-corps" == _jr.category)
		{
			// join-corps, msg and deny-join-corps only set text labels and keep the prefab's
			// button layout; DisplayFace skips them too.
			Label_Gift.text = _jr.name;
		}
		else if ("msg" == _jr.category)
		{
			Name.text = _jr.name;
			Label_Gift.text = _jr.data;
		}
		else if ("deny-join-corps" == _jr.category)
		{
			Name.text = _jr.name;
			Label_Gift.text = string.Format(LangConf.GetText("game_request_deny_corps_message_format"), _jr.data);
		}
		else if ("vip-gift" == _jr.category)
		{
			// vip-gift picks its title by whether data is "cash-delivery"; DisplayStyle1 looks up
			// the product with that same data value.
			if (_jr.data == "cash-delivery")
			{
				DisplayStyle1(_jr.user_id, _jr.name, _jr.data, "text_notification_periodic_cash", "text_free_gift_accept");
			}
			else
			{
				DisplayStyle1(_jr.user_id, _jr.name, _jr.data, "text_notification_vip_gift", "text_free_gift_accept");
			}
		}
		else
		{
			if (Name != null)
			{
				Name.text = "Not Defined Category";
			}
			// Unknown categories print category and kind joined by a dash, e.g. category "foo" and
			// kind "bar" give "foo-bar".
			Title.text = (mJsonAppRequest.category + "-" + mJsonAppRequest.kind);
		}
	}

	/// <summary>
	/// If _prodtype is not a known product type, the icon and gift label keep their previous
	/// contents and only the title and buttons change.
	/// </summary>
	private void DisplayStyle1(string _userid, string _name, string _prodtype, string _titleid, string _btntextid)
	{
		JsonProductType jpt;
		if (Mode.meta.productTypes.TryGetValue(_prodtype, out jpt))
		{
			if (Icon != null)
			{
				Icon.spriteName = jpt.sprite;
				Icon.MarkAsChanged();
				Util.ResizeFixedSizeSprite(Icon, new Vector3(46, 46, 1));
			}
			if (Name != null)
				Name.text = string.Empty;

			// A GetText result equal to its key is treated as missing text; the product id is then
			// parsed, so "cash-500" splits into "cash" and "500" and becomes "Cash (500)", and
			// coin ids become "Gold (...)". Ids that do not parse this way, or have another
			// prefix, fall back to jpt.name.
			string textId = "ProductType[" + jpt.id + "].name";
			string giftName = LangConf.GetText(textId);
			if (giftName == textId)
			{
				string[] names = jpt.id.Split('-');
				int amount = 0;
				if (names.Length > 1 && int.TryParse(names[1], out amount))
				{
					if (names[0] == "cash" || names[0] == "Cash")
					{
						giftName = "Cash (" + amount + ")";
					}
					else if (names[0] == "coin" || names[0] == "Coin")
					{
						giftName = "Gold (" + amount + ")";
					}
					else if (names[0] == "energy" || names[0] == "Energy")
					{
						giftName = "Energy (" + amount + ")";
					}
					else if (names[0] == "supply" || names[0] == "Supply")
					{
						giftName = "Supply (" + amount + ")";
					}
				}

				if (giftName == textId)
				{
					giftName = jpt.name;
				}
			}
			Label_Gift.text = giftName;
		}

		string mb = UIHelper.GetNeighborName(_userid, _name);
		// The NPC name is used only when the neighbor lookup returned the passed name unchanged
		// and that name is an NPC's.
		if (mb.Equals(_name) && UIHelper.isNPC(mb))
		{
			mb = NPCConfig.Instance.GetNPCName(_name);
		}
		Title.text = mb + " " + LangConf.GetText(_titleid) ;

		if (_prodtype == "cash-delivery")
		{
		}

		NGUITools.SetActive(Label_Gift.gameObject, true);
		NGUITools.SetActive(RejectButton, false);
		// With the reject button hidden, the accept button moves to the single-button anchor.
		AcceptButton.transform.localPosition = Pos_AcceptButtonOnly.transform.localPosition;

		// Takes the first UILabel under the button, inactive ones included, so the button needs at
		// least one.
		UILabel lb = AcceptButton.GetComponentsInChildren<UILabel>(true)[0];
		lb.text = LangConf.GetText(_btntextid);
	}

	/// <summary>
	/// Requires Title, Label_Gift, RejectButton and AcceptButton; Icon and Name may be absent.
	/// </summary>
	private void DisplayStyle2(string _userid, string _titleid, string _btntextid)
	{
		if (Icon != null)
		{
			NGUITools.SetActive(Icon.gameObject, false);
		}

		if (Name != null)
			Name.text = string.Empty;

		string mb = UIHelper.GetNeighborName(_userid);
		Title.text = mb + " " + LangConf.GetText(_titleid);
		// Centers the title on up to two lines of width 360 above the accept button.
		Title.transform.localPosition = new Vector3(0, 14, -1);
		Title.transform.localScale = new Vector3(18, 18, 1);
		Title.lineWidth = 360;
		Title.maxLineCount = 2;
		Title.pivot = UIWidget.Pivot.Center;

		NGUITools.SetActive(Label_Gift.gameObject, false);
		NGUITools.SetActive(RejectButton, false);

		AcceptButton.transform.localPosition = new Vector3(0, -15.0f, -5.0f);

		UILabel lb = AcceptButton.GetComponentsInChildren<UILabel>(true)[0];
		lb.text = LangConf.GetText(_btntextid);
	}

	private void DisplayStyle3(string _nickname, string _titleid, string _btntextid)
	{
		// Unlike the other styles, this one uses Icon and Name without null checks.
		NGUITools.SetActive(Icon.gameObject, false);

		Name.text = string.Empty;
		Title.text = string.Format(LangConf.GetText(_titleid), _nickname);

		NGUITools.SetActive(Label_Gift.gameObject, false);
		NGUITools.SetActive(RejectButton, true);

		AcceptButton.transform.localPosition = new Vector3(0, -15.0f, -5.0f);

		UILabel lb = AcceptButton.GetComponentsInChildren<UILabel>(true)[0];
		lb.text = LangConf.GetText(_btntextid);

		// This replaces the position set above, so the accept button ends at the
		// Pos_AcceptButtonOnly spot, with the title narrowed to the left.
		AcceptButton.transform.localPosition = Pos_AcceptButtonOnly.transform.localPosition;
		Title.transform.localPosition = new Vector3(-148f, 1.5f, -1);
		Title.lineWidth = 200;
		Title.maxLineCount = 2;
	}

	private void DisplayFace(JsonAppRequest _jr)
	{
		// Corps and message requests leave the prefab's face untouched.
		if (FaceTexture == null || "join-corps" == _jr.category || "deny-join-corps" == _jr.category || "msg" == _jr.category)
		{
			return;
		}

		FaceTexture.spriteName = "order_add_friend";
		if (_jr == null)
		{
			return;
		}
		// For invites, data holds an id for an account info query; when the query succeeds, the
		// title is rewritten with the fetched nickname and the face loads from the profile image
		// URL. The callback can run after UpdateLayout has finished, replacing the title
		// DisplayStyle3 set.
		if ("invite" == _jr.category)
		{
			FaceTexture.spriteName = "default_friend_icon";
			if (!string.IsNullOrEmpty(_jr.data))
			{
				StartCoroutine(ExternalAPIModule.RequestFacebookAccountInfo
							   (_jr.data, (result) =>
							{
								if (string.IsNullOrEmpty(result.Error))
								{
									Kakao.JsonFriend jf = ExternalAPIModule.ParseFacebookAccountQueryResult(result.Text);
									if (jf != null && !string.IsNullOrEmpty(jf.nickname))
									{
										Title.text = string.Format(LangConf.GetText("text_notification_add_neighbor_format"), jf.nickname);
									}
									if (jf != null && !string.IsNullOrEmpty(jf.profile_image_url))
									{
										FaceTexture.SetURL(jf.profile_image_url);
									}
								}
							}));
			}
		}
		else if (_jr.user_id == "admin")
		{
			FaceTexture.spriteName = "warstory";
			FaceTexture.defaultSprite.MakePixelPerfect();
		}
		else
		{
			UIHelper.SetFace(_jr.user_id, FaceTexture);
		}
	}

	public void Scout()
	{
		// Opens the scout dialog with the request's sender name and user id.
		Helper.View.Modal.ShowScoutBasecamp(mJsonAppRequest.name, mJsonAppRequest.user_id);
	}
}
