/*
 * Handles a tap on a ladder battle history row. When hidden is set, it opens the combat apply
 * dialog for historyID, unless the player's rating is mid-change, in which case a notice keyed by
 * the rating status is shown instead. Otherwise it asks the player to confirm and then replays the
 * battle. RequestReplay reuses the response cached in Mode.abs_me.ladder_histories under key while
 * it is fresh, and otherwise fetches it by RPC and stores the result back into that cache before
 * StartReplay plays it.
 */
using UnityEngine;
using System.Collections;

public class _LadderBattleHistoryItemClick : UI.ClickHandler<ladder_tab_status> {
    public string key;
    public string enemy_nickname;

    public string historyID;
    public JsonLadderForce enemy;
    public JsonLadderForce myForce;
    public bool hidden;

    protected override IEnumerator OnClickTarget()
    {
        // An empty key only logs a warning, since key is both the cache key and the RPC request
        // parameter.
        if (string.IsNullOrEmpty(key) == false)
        {
            bool isDefenseLog = (hidden);
            if (isDefenseLog)
            {
                if (Mode.abs_me.rating != null && Mode.abs_me.rating.isChanging == true)
                {
                    string textKey = "DisableWhenRankChanging_" + Mode.abs_me.rating.status;
                    Helper.View.Modal.ShowSimpleConfirm(textKey, null);
                }
                else
                {
                    Helper.View.PopupLadderCombatApplyDialog(historyID, myForce, enemy);
                }
            }
            else
            {
                var msg = string.Format(LangConf.GetText("ladder_history_play_confirm"), enemy_nickname);
                // Only the confirm callback starts the replay; the cancel callback does nothing.
                Helper.View.Modal.ShowSimpleAsk(msg, string.Empty, string.Empty,
                    () =>
                    {
                        this.RequestReplay();
                    },
                    () =>
                    {
                    });
            }
        }
        else
        {
            Debug.LogWarning("battle history item key is empty or null");
        }

        yield return null;
    }

    void RequestReplay()
    {
		bool requestData = false;

        GetLadderHistory.Response val;
        // A cached entry is reused until ladder_ranking_cache_time_in_minute minutes (default 5)
        // after its create_time; with the default, an entry created at 10:00 is reused until 10:05
        // and refetched after that.
        if (Mode.abs_me.ladder_histories.TryGetValue(key, out val))
        {
            System.DateTime now = System.DateTime.Now;
            System.DateTime ready_time = val.create_time;
            ready_time = ready_time.AddMinutes(Util_ServerValue.GetConfigInt("ladder_ranking_cache_time_in_minute", 5));
            if (now > ready_time)
            {
				requestData = true;
            }
        }

		// val is null both when nothing is cached under key and when a null response was cached,
		// so either case fetches.
		if (requestData == true || val == null) {
            Util.ShowLoadingWait(true, LangConf.GetText("ladder_downloading_replay_data"));
            var snd = new GetLadderHistory(key);
            Util.RPC_Send(snd, new RPCHandlers(
                (req, client) => {
                    try
                    {
                        // The loading indicator is hidden before anything that could throw, so an
                        // exception in StartReplay is only logged and leaves no loading screen up.
                        Util.ShowLoadingWait(false);

                        var resReq = (GetLadderHistory)req;
                        Mode.abs_me.ladder_histories[key] = resReq.response;

                        this.StartReplay(resReq.response);
                    }
                    catch (System.Exception e)
                    {
                        if (DebugHelper.enableLog)
                            Debug.LogWarning(e);
                    }
                },
                (req, client) => {
                    Util.ShowLoadingWait(false);

                Debug.LogWarning("failed to receive ladder history");
                    Util.ShowMessageBox( LangConf.GetText("ladder_failed_to_get_battle_history"));
                }));
        }
        else {
            this.StartReplay(val);
        }
    }

    void StartReplay(GetLadderHistory.Response histories)
    {
        if (histories != null && histories.history != null && histories.history.Length > 0)
        {
			GetLadderHistory.LadderHistory firstData = histories.history[0];
			// Only the first history entry is played, and only if its version number is not above
			// CombatSimulator.SUPPORT_VERSION.
			if (CombatSimulator.VersionToInt(firstData.version) <= CombatSimulator.VersionToInt(CombatSimulator.SUPPORT_VERSION)) {
				ReplayHelper.StartReplay( firstData );
			} else {
                Util.ShowMessageBox( LangConf.GetText("text_replay_version_not_supported") );
			}
        }
        else
        {
            Debug.LogWarning("data received from server is empty");
            Util.ShowMessageBox(LangConf.GetText("ladder_failed_to_get_battle_history"));
        }
    }
}
