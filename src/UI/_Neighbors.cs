
/*
 * Three click handlers for neighbor entries in a friend list, each derived from
 * _FriendClickHandlerBase and keyed by a public mNeighborID string. _VisitNeighbor visits or
 * quick-supports a neighbor on click, offers a reinvite when the neighbor is in cease-fire, and
 * asks to remove a friend on long touch. _InviteUnknown runs block, per-user cooltime and account
 * limit checks before sending a friend or game request. _SendHelpRequest checks the neighbor's
 * data, nationality and level, the message limit and block state before sending a help message.
 * Feedback reaches the user through modal dialogs, and confirmed actions go out as RPCs or helper
 * sends.
 */
using System.Collections;
using System.Collections.Generic;


using UnityEngine;


namespace UI
{
    //-----------------------------------------------------------
    // Sub Class
    //-----------------------------------------------------------
    [AddComponentMenu("RaidTribe/Handler/Neighbor/_VisitNeighbor", 0)]
    public class _VisitNeighbor : _FriendClickHandlerBase
    {
        /// <summary>
        /// Neighbor ID set on the component. An empty value makes OnClickTarget return at once;
        /// otherwise it keys every lookup, dialog and request in this handler.
        /// </summary>
        public string mNeighborID = string.Empty;

        //-----------------------------------------
        // override
        //-----------------------------------------
        protected override IEnumerator OnLongTouchTarget()
        {
            // NPC neighbors cannot be removed, so the long-touch coroutine ends without showing
            // any dialog.
            if (UIHelper.isNPC(mNeighborID) == true)
                yield break;

            // The localized removal prompt has a format slot that is filled with the friend's
            // display name.
            var label = string.Format(LangConf.GetText("RemoveTheFriendFromList"),
                ExternalAPIModule.GetFriendName(mNeighborID));

            // Removal starts only when the user confirms. The cancel delegate is empty, so
            // declining leaves the friend list as it was.
            Helper.View.Modal.ShowSimpleAsk(label, string.Empty,
                            string.Empty,
                            delegate
                            {
                                var rpc_req = new RemoveNeighbor(mNeighborID);
                                // Local state waits for the server. Only the success handler drops
                                // the friend from the registered list and refreshes the owner's
                                // products; the failure handler does nothing.
                                Util.RPC_Send(rpc_req, new RPCHandlers(
                                    delegate (object req, RPCClient client)
                                    {
                                        ExternalAPIModule.RemoveRegisteredFriend(mNeighborID);
                                        Owner.RefreshProducts();
                                    },
                                    delegate (object req, RPCClient client)
                                    {
                                    }
                                ));
                            }, delegate
                            {
                            });
            yield return null;
        }
        protected override IEnumerator OnClickTarget()
        {
            // Without an ID there is nothing to visit or invite, so the click is ignored.
            if (string.IsNullOrEmpty(mNeighborID) == true)
                yield break;

            // A cease-fire neighbor first goes through the reinvite path. Afterwards execution
            // continues to the NPC/searched check below, so the same click can also open the visit
            // dialog.
            if (FriendHandler.CheckNeighborInCeaseFire(mNeighborID) == true)
            {
                // Scans the account's invite records for this neighbor. A match with a positive
                // cooltime shows a warning and ends the coroutine. A match with a null or zero
                // cooltime breaks out of the loop, and so does having no match; both lead to the
                // ask dialog.
                foreach (var invite in Mode.abs_me.account.kakao.invites)
                {
                    if (invite.user_id.CompareTo(mNeighborID) == 0)
                    {
                        if (invite.cooltime != null && 0 < invite.cooltime)
                        {
                            Helper.View.Modal.ShowSimpleConfirm("text_invite_kakaotalk_warning_message");
                            yield break;
                        }
                        break;
                    }
                }

                Helper.View.Modal.ShowSimpleAsk(
                                "text_reinvite_kakaotalk_aware_message",
                                "img_main_icon_social",
                                "invite",
                                delegate
                                {
                                    // On confirm, a reward request is sent with the localized
                                    // reinvite text. A message RPC of kind "invite" is then sent
                                    // for the same neighbor.
                                    SendRequestForReward(mNeighborID, LangConf.GetText("text_reinvite_external_user"));

                                    var rpc_req = new SendKakaoMsg("invite", mNeighborID);
                                    Util.RPC_Send(rpc_req, new RPCHandlers(
                                        delegate (object req, RPCClient client)
                                        {
                                            SendKakaoMsg sendKakaoMsgReq = (SendKakaoMsg)req;

                                            try
                                            {
                                                // The response's force and reward are applied to
                                                // local state, with the reward tied to the main
                                                // menu. Any exception is caught and logged only when
                                                // debug logging is on, so a bad response stays
                                                // inside the RPC callback.
                                                Helper.Net.update_force(sendKakaoMsgReq.response.force);
                                                Helper.Net.update_reward(sendKakaoMsgReq.response.reward, WarcloudApp.BC.UI.Menu);
                                            }
                                            catch (System.Exception ex)
                                            {
                                                if (DebugHelper.enableLog == true)
                                                    Debug.LogWarning(ex);
                                            }

                                            try
                                            {
                                            }
                                            catch (System.Exception ex)
                                            {
                                                if (DebugHelper.enableLog == true)
                                                    Debug.LogWarning(ex);
                                            }
                                        },
                                        delegate (object req, RPCClient client)
                                        {
                                        }
                                    ));
                                },
                                delegate
                                {
                                });
            }

            // Only NPCs and searched neighbors can be visited; other neighbors get no visit action
            // from this click.
            if (UIHelper.isNPC(mNeighborID) == true
                        || FriendHandler.CheckNeighborSearched(mNeighborID) == true)
            {
                // quick support
                if (ContentsConfig.enableQuickNeighborSupport
                    && Util_ServerValue.is_enable_quick_support_level == true
                    && Util_ServerValue.IsEnableConfig("enable_quick_neighbor_support", true))
                {
                    // Quick support needs three switches on: the client content flag, the
                    // server-side level check and the "enable_quick_neighbor_support" server
                    // config. When all are on, a dialog offers visit or quick support, and either
                    // choice closes that dialog after acting. Otherwise the click visits directly.
                    Helper.View.Modal.ShowVisitFriendAsk(mNeighborID
                        , delegate()
                        {
                            Owner.VisitNeighbor(mNeighborID);

                            CloseVisitFriendAskDialog();
                        }
                        , delegate()
                        {
                            Owner.QuickSupport(mNeighborID);

                            CloseVisitFriendAskDialog();
                        }
                    );
                }
                else
                    Owner.VisitNeighbor(mNeighborID);

                yield return null;
            }
        }

        /// <summary>
        /// Looks up the open dialog tagged "visit_friend_ask" and closes it through its
        /// modal_visit_friend_ask component. A missing dialog or component is ignored.
        /// </summary>
        private void CloseVisitFriendAskDialog()
        {
            var dialog = ObjectTag.Find(ObjectType.Dialog, "visit_friend_ask");
            if (dialog != null)
            {
                var dlg = dialog.gameObject.GetComponent<modal_visit_friend_ask>();
                if (dlg != null)
                    dlg.CloseDialog();
            }
        }
    } // _VisitNeighbor

    [AddComponentMenu("RaidTribe/Handler/Neighbor/_InviteUnknown", 0)]
    public class _InviteUnknown : _FriendClickHandlerBase
    {
        /// <summary>
        /// Neighbor ID of the invite target. It is used for the friend-info lookups, the
        /// invite-record matching and the request that is sent.
        /// </summary>
        public string mNeighborID = string.Empty;

        //-----------------------------------------
        // override
        //-----------------------------------------
        protected override IEnumerator OnClickTarget()
        {
            var bKakao = false;
            if (bKakao == true)
            {
                CheckInviteForKakao();
            }
            else if (FB.IsLoggedIn == true)
            {
                // Logged-in users must pass the block, cooltime and limit checks. A failed check
                // has already shown its own message, so the coroutine just ends.
                if (CheckInviteHistory() == false)
                    yield break;

                // Neighbors flagged appfriend get a confirm dialog for an in-app friend request.
                // Everyone else, including an ID with no SNS info, gets a game request aimed at
                // non-users.
                var efi = ExternalAPIModule.GetFriendInfoFromSNSList(mNeighborID);
                if (efi != null && efi.appfriend == true)
                {
                    Helper.View.Modal.ShowSimpleAsk(
                                "RequestBecomeFriends", 
                                string.Empty,
                                "invite",
                                delegate ()
                                {
                                    SendInviteRequest(mNeighborID);
                                },
                                delegate ()
                                {
                                });
                }
                else
                {
                    SendFBGameRequest(LangConf.GetText("text_reinvite_external_user"), "app_non_users");
                    yield break;
                }
            }
            else
            {
                // Without a login, the user is sent to the dialog for linking the guest account.
                Helper.View.Modal.ShowConvertAccount("guest_link_facebook_login");
            }
            yield return null;
        }

        /// <summary>
        /// Returns true only when every check passes, and each failing check shows its own confirm
        /// before returning false. The checks run in this order: message-blocked friend, then a
        /// positive cooltime on this neighbor's invite record, then invite_limit, then msg_limit.
        /// </summary>
        private bool CheckInviteHistory()
        {
            ExternalFriendInfo efi = ExternalAPIModule.GetFriendInfo(mNeighborID);
            if (efi != null && efi.mJsonFriend != null)
            {
                if (efi.mJsonFriend.message_blocked == true)
                {
                    var name = UIHelper.GetNeighborName(efi.key);
                    var label = string.Format(LangConf.GetText("text_kakao_send_blocked"), name);
                    Helper.View.Modal.ShowSimpleConfirm(label);
                    return false;
                }
            }

            var bHasInvite = false;
            foreach (var invite in Mode.abs_me.account.kakao.invites)
            {
                if (invite.user_id.CompareTo(mNeighborID) == 0)
                {
                    bHasInvite = true;

                    if (invite.cooltime != null && 0 < invite.cooltime)
                    {
                        Helper.View.Modal.ShowSimpleConfirm("text_invite_kakaotalk_warning_message");
                        return false;
                    }

                    // Passing the cooltime check stamps the existing record with a nonzero
                    // cooltime, so a repeat click on the same neighbor is stopped by the check
                    // above. The stamp stays even when a later limit check returns false.
                    invite.cooltime = 100000;
                    break;
                }
            }

            // Both limits count down toward zero, and zero or below stops the invite. For example,
            // invite_limit 0 shows the invite-limit message even when msg_limit is 5.
            if (Mode.abs_me.account.kakao.invite_limit <= 0)
            {
                Helper.View.Modal.ShowSimpleConfirm("text_invite_limit_exceed");
                return false;
            }
            if (Mode.abs_me.account.kakao.msg_limit <= 0)
            {
                Helper.View.Modal.ShowSimpleConfirm("text_message_limit_exceed");
                return false;
            }

            return true;
        }

        /// <summary>
        /// Runs the same block, cooltime and limit checks as CheckInviteHistory, with different
        /// limit messages. It fires an invite statistics event for any neighbor with friend data
        /// that is not blocked, records a local invite when none exists, and then asks before
        /// sending the reward request.
        /// </summary>
        private void CheckInviteForKakao()
        {
            ExternalFriendInfo efi = ExternalAPIModule.GetFriendInfo(mNeighborID);
            if (efi != null && efi.mJsonFriend != null)
            {
                if (efi.mJsonFriend.message_blocked == true)
                {
                    var name = UIHelper.GetNeighborName(efi.key);
                    var label = string.Format(LangConf.GetText("text_kakao_send_blocked"), name);
                    Helper.View.Modal.ShowSimpleConfirm(label);
                    return;
                }

                StatisticsHelper.FireEvent_Facebook_InviteFriend();
            }

            var bHasInvite = false;
            foreach (var invite in Mode.abs_me.account.kakao.invites)
            {
                if (invite.user_id.CompareTo(mNeighborID) == 0)
                {
                    bHasInvite = true;

                    if (invite.cooltime != null && 0 < invite.cooltime)
                    {
                        Helper.View.Modal.ShowSimpleConfirm("text_invite_kakaotalk_warning_message");
                        return;
                    }

                    invite.cooltime = 100000;
                    break;
                }
            }

            if (Mode.abs_me.account.kakao.invite_limit <= 0)
            {
                Helper.View.Modal.ShowSimpleConfirm("text_kakaotalk_invite_limit_exceed");
                return;
            }
            if (Mode.abs_me.account.kakao.msg_limit <= 0)
            {
                Helper.View.Modal.ShowSimpleConfirm("text_kakaotalk_message_limit_exceed");
                return;
            }

            // A neighbor with no invite record gets a new one with a nonzero cooltime. The array
            // is copied into a list, the record is appended, and the account's invites array is
            // replaced. The cancel delegate later finds and resets this record.
            if (bHasInvite == false)
            {
                var invites = new List<JsonInvitation>();
                foreach (var invite in Mode.abs_me.account.kakao.invites)
                    invites.Add(invite);

                var newInvite = new JsonInvitation();
                newInvite.cooltime = 100000;
                newInvite.user_id = mNeighborID;
                invites.Add(newInvite);

                Mode.abs_me.account.kakao.invites = invites.ToArray();
            }

            Helper.View.Modal.ShowSimpleAsk(
                            "text_invite_facebook_request_message",
                            "fb_icon",
                            "invite",
                            delegate
                            {
                                SendRequestForReward(mNeighborID, LangConf.GetText("text_invite_external_user"));
                            },
                            delegate
                            {
                                // Declining resets this neighbor's cooltime to 0, so a later click
                                // does not hit the cooltime warning.
                                foreach (var invite in Mode.abs_me.account.kakao.invites)
                                {
                                    if (invite.user_id.CompareTo(mNeighborID) == 0)
                                    {
                                        invite.cooltime = 0;
                                        break;
                                    }
                                }
                            });
        }
    } // _InviteUnknown

    [AddComponentMenu("RaidTribe/Handler/Neighbor/_SendHelpRequest", 0)]
    public class _SendHelpRequest : _FriendClickHandlerBase
    {
        /// <summary>
        /// Neighbor ID of the player who should receive the help request.
        /// </summary>
        public string mNeighborID = string.Empty;

        //-----------------------------------------
        // override
        //-----------------------------------------
        protected override IEnumerator OnClickTarget()
        {
            CheckHelpRequest();
            yield return null;
        }

        private void CheckHelpRequest()
        {
            // The owner's nationality is compared with the neighbor's below, and its nick fills
            // the help text.
            var myNick = Owner.mOpponentNick;
            var myNationality = Owner.mOpponentNationality;

            // Checks run in order and stop at the first failure with a message: unknown neighbor,
            // no neighbor data, same nationality, level below the PVP enable level, no messages
            // left, blocked messages, then no facebook_id. For example, a neighbor at level 3 when
            // EnableLevel is 5 gets the PVP message.
            ExternalFriendInfo efi = ExternalAPIModule.GetFriendInfo(mNeighborID);
            if (efi == null)
            {
                // No name is known yet, so the not-found text's format slot is filled with an
                // empty string.
                var label = string.Format(LangConf.GetText("text_neighbor_info_not_found"), string.Empty);
                Util.ShowMessageBox(label);
                return;
            }

            var neiNick = UIHelper.GetNeighborName(efi.key);
            if (efi.mJsonNeighbor == null)
            {
                var label = string.Format(LangConf.GetText("text_help_nationality_unknown_message"), neiNick);
                Util.ShowMessageBox(label);
                return;
            }

            if (DebugHelper.enableLog == true)
                Debug.LogWarning(mNeighborID + " / " + efi.mJsonNeighbor.nationality + " vs " + myNationality);
            // Help is refused when both players have the same nationality.
            if (efi.mJsonNeighbor.nationality == myNationality)
            {
                var label = string.Format(LangConf.GetText("text_help_nationality_aware_message"), neiNick);
                Util.ShowMessageBox(label);
                return;
            }
            if (efi.mJsonNeighbor.level < Util_ServerValue.PVP.EnableLevel)
            {
                var label = string.Format(LangConf.GetText("text_help_pvp_aware_message"), neiNick);
                Util.ShowMessageBox(label);
                return;
            }
            if (Mode.abs_me.account.kakao.msg_limit <= 0)
            {
                Helper.View.Modal.ShowSimpleConfirm("text_kakaotalk_message_limit_exceed");
                return;
            }

            if (efi != null && efi.mJsonFriend != null)
            {
                if (efi.mJsonFriend.message_blocked == true)
                {
                    var label = string.Format(LangConf.GetText("text_kakao_send_blocked"), neiNick);
                    Helper.View.Modal.ShowSimpleConfirm(label);
                    return;
                }

                // A friend without a facebook_id cannot receive the request, so it stops here.
                if (string.IsNullOrEmpty(efi.mJsonFriend.facebook_id) == true)
                {
                    Helper.View.Modal.ShowSimpleConfirm("text_cannot_send_help_request_to_not_fb_user");
                    return;
                }
            }

            var myName = ExternalAPIModule.GetMyName();
            // The help text is formatted with the owner's nick first and the external account name
            // second. It is built before the dialog opens and captured by the confirm delegate.
            var help = string.Format(LangConf.GetText("text_help_pvp_request"), myNick, myName);

            if (DebugHelper.enableLog == true)
                Debug.Log(help);

            Helper.View.Modal.ShowSimpleAsk(
                            "text_help_facebook_aware_message",
                            "img_main_icon_social",
                            "invite",
                            delegate
                            {
                                // The message is sent only on confirm, through the helper, with
                                // the tag "sendhelprequest".
                                Helper.Net.SendKakaoMessageAndCounting(mNeighborID, help, "sendhelprequest");
                            },
                            delegate
                            {
                            });
        }
    } // _SendHelpRequest
}
