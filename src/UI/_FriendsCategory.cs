/*
 * Click handlers for the friends screen that send social requests and reward the player.
 * _SendKakaoMsg sends a server RPC, applies the returned force and reward, shows a floating supply
 * tooltip and refreshes the friend's column. The Facebook paths send app requests and call that
 * RPC when the request goes out. SendInviteRequest checks for existing friendship and for pending
 * invites before it sends an invite RPC. _FriendsCategory switches the product list to another
 * category index.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


namespace UI
{
    public abstract class _FriendClickHandlerBase : ClickHandler<FriendHandler>
    {
        /// <summary>
        /// Creates a gather tooltip as a child of this handler, places it using the first sliced
        /// sprite found in the children, and makes it bob 5 units up and down every half second.
        /// </summary>
        void ShowRewardTooltip(CostValue _costValue, string _costText)
        {
            var obj = WarcloudApp.Main.Script.AddPrefab(WarcloudApp.UICam.mainObject, WarcloudApp.Main.Script.Basecamp.TT.BuildGatherPrefab, "tooltip_gather");

            var comp = obj.GetComponent<_tooltip_gather>();
            comp.ShowGather(TooltipUtil.GetCostIcon(_costValue), _costText);
            comp.Parent = this.gameObject;

            var slicedSprite = gameObject.GetComponentsInChildren<UISlicedSprite>(true)[0];

            obj.transform.parent = gameObject.transform;  //아무래도 친구 슬라이드 스크롤창 하위로 넣어줘야할듯 아니면 여긴다 조절 불가..하..

            obj.transform.localPosition = new Vector3(-1 * comp.Sprite_GatherIcon.nsprite.gameObject.transform.localPosition.x, slicedSprite.transform.localScale.y, -10.0f);
            obj.transform.localScale = Vector3.one * 1.5f;

            var tweenPosition = obj.AddComponent<TweenPosition>();

            tweenPosition.style = UITweener.Style.PingPong;
            tweenPosition.method = UITweener.Method.EaseInOut;
            tweenPosition.duration = 0.5f;
            tweenPosition.from = obj.transform.localPosition;
            tweenPosition.to = new Vector3(obj.transform.localPosition.x, obj.transform.localPosition.y + 5, obj.transform.localPosition.z);
        }

        void _SendKakaoMsg(string _neighborid, bool isFBID)
        {
            var req = new SendKakaoMsg("invite", _neighborid);

            // Each success step has its own try block, so a failure while applying the force or
            // the reward still lets the tooltip and the column refresh run. Exceptions are only
            // logged, and only when logging is enabled. A failed RPC does nothing.
            Util.RPC_Send(req, new RPCHandlers(
                          (object obj, RPCClient client) =>
                          {
                              var msg = (SendKakaoMsg)obj;

                              try
                              {
                                  Helper.Net.update_force(msg.response.force);
                                  Helper.Net.update_reward(msg.response.reward, WarcloudApp.BC.UI.Menu);
                              }
                              catch (System.Exception e)
                              {
                                  if (DebugHelper.enableLog) Debug.LogWarning(e);
                              }

                              try
                              {
                                  ShowRewardTooltip(CostValue.Supply, "+" + msg.response.reward.supply);

                                  // isFBID chooses whether the id is treated as a Facebook id or
                                  // as a neighbor id when the friend column is refreshed.
                                  if (isFBID) Owner.RefreshFriendColumnByFBID(_neighborid);
                                  else Owner.RefreshFriendColumn(_neighborid);
                              }
                              catch (System.Exception e)
                              {
                                  if (DebugHelper.enableLog) Debug.LogWarning(e);
                              }
                          },
                          (object obj, RPCClient client) =>
                          {
                          }
                          ));
        }
		
		public void SendFBGameRequest(string _message, string filter) {
			if (ContentsConfig.enable_facebook) {
				List<object> filters = new List<object>();
				// The filter list is passed only when a filter was given; otherwise null is
				// passed.
				if (!string.IsNullOrEmpty(filter)) {
					filters.Add(filter);
				}
				FB.AppRequest(_message,
				              null,
				              filters.Count > 0 ? filters  : null,
				              null,
				              null,
				              string.Empty,
				              LangConf.GetText("facebook_app_request_title"),
				              result => {
					// A result with no error but null text also goes to the error dialog. Text
					// that contains "cancel" shows nothing.
					if (string.IsNullOrEmpty(result.Error) && result.Text != null) {
						if (!result.Text.Contains("cancel")) {
							Helper.View.Modal.ShowSimpleConfirm("text_successfully_sent_apprequest");
							// The literal "APPREQ" is passed as the id, with the Facebook-id
							// refresh path.
							_SendKakaoMsg("APPREQ", true);
						}
						
					} else {
						Helper.View.Modal.ShowErrorDialog(new JsonError(string.Empty, result.Error));
					}
				});
			}
		}
		
		public void SendRequestForReward(string _neighborid, string _message)
        {
            bool isKakao = false;

            if (string.IsNullOrEmpty(_neighborid))
                return;

            // Copies the existing invites and appends a new entry for this id with cooltime
            // 100000. The new array is stored on the account before any request is sent.
            List<JsonInvitation> temp = new List<JsonInvitation>();

            foreach (JsonInvitation inv in Mode.abs_me.account.kakao.invites)
            {
                temp.Add(inv);
            }
            {
				var newInvite = new JsonInvitation();
				newInvite.cooltime = 100000;
				newInvite.user_id = _neighborid;
				temp.Add(newInvite);

                Mode.abs_me.account.kakao.invites = temp.ToArray();

                if (isKakao)
                {
                    // Kakaotalk send message.	
                    BaseExternalAPICaller.CallSendmessage(  _neighborid, _message);
                    _SendKakaoMsg(_neighborid, false);
                }
				else if (ContentsConfig.enable_facebook) {
					var message = LangConf.GetText("facebook_app_request_title");
					Facebook.FacebookDelegate callback = delegate (FBResult result) {
						if (string.IsNullOrEmpty(result.Error) && result.Text != null) {
							// The RPC and the confirmation run only when the parsed response lists
							// at least one recipient under "to".
							var dict = UT.JSON.Parser.ParseJSON(result.Text);
							var to = (object[])dict["to"];
							if (to != null && 0 < to.Length) {
                                _SendKakaoMsg(_neighborid, true);
								Helper.View.Modal.ShowSimpleConfirm("text_successfully_sent_apprequest");
							}
						}
					};

					// The id string is split on commas, so one call can address several
					// recipients.
					FB.AppRequest(_message,
					              _neighborid.Split(','),
					              null,
					              null,
					              null,
					              string.Empty,
					              message,
					              callback);
					
				}
            }
        }

        public void SendInviteRequest(string _fbid)
        {
            if (string.IsNullOrEmpty(_fbid))
                return;
			if (ContentsConfig.enable_facebook) {
				// An existing friend resets the friends update timer and gets a message instead of
				// an invite.
				if (ExternalAPIModule.IsRegisteredFriendByFBID(_fbid)) {
					ExternalAPIModule.ResetFBFriendsUpdateTimer();
					Helper.View.Modal.ShowSimpleConfirm("text_already_friend");
		            return;
				}
				else {
					if (Mode.abs_me != null
					    && Mode.abs_me.account != null
					    && Mode.abs_me.account.kakao != null
					    && Mode.abs_me.account.kakao.fbinvites != null) {
						foreach (var sentInviteId in Mode.abs_me.account.kakao.fbinvites)
						{
							// Only the first invite whose id matches is considered. A positive
							// cooltime blocks the new invite; otherwise the search stops and the
							// invite is sent.
							if (sentInviteId.user_id != null && sentInviteId.user_id.CompareTo(_fbid) == 0)
							{
								if (sentInviteId.cooltime != null && 0 < sentInviteId.cooltime) {
									Helper.View.Modal.ShowSimpleConfirm("text_already_requested_friends");
									return;
								}
								break;
							}
						}
					}
					var req = new SendRequest(_fbid, "invite", string.Empty);

					Util.RPC_Send(req, new RPCHandlers(
					              (object obj, RPCClient client) =>
					              {
					                  var msg = (SendRequest)obj;

					                  try
					                  {
					                  	Owner.RefreshFriendColumnByFBID(_fbid);

					                      Helper.Net.update_force(msg.response.force);

					                  }
					                  catch (System.Exception e)
					                  {
					                      if (DebugHelper.enableLog) Debug.LogWarning(e);
					                  }

					                  // This confirmation is outside the try block, so it is shown
					                  // even when the refresh or the force update threw.
					                  Helper.View.Modal.ShowSimpleConfirm(string.Format(LangConf.GetText("text_completed_requesting_friends"), ExternalAPIModule.GetFriendName(_fbid)));
					              },
					              (object obj, RPCClient client) =>
					              {
					              }
					              ));			
				}
			}
        }
    }

    public class _FriendsCategory : _FriendClickHandlerBase
    {
        public int mIndex;

        protected override IEnumerator OnClickTarget()
        {
            yield return null;
            // The current position is saved before this category's saved start column is read and
            // the product list is rebuilt from it.
            Owner.SaveLastIndex();
            int startColumnIndex = FriendHandler.lastIndex[mIndex];
            StartCoroutine(Owner.UpdateProducts(mIndex, startColumnIndex));
        }
    }
}
