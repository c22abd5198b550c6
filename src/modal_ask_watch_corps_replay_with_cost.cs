/*
 * A fuel-cost confirmation dialog for watching a corps battle replay. Start shows the configured
 * fuel cost, highlights it when the player has less fuel, and enables the replay button only when
 * fuel is at least the cost. OnReplay fetches the history record and starts the game in replay
 * mode. AnswerCancel destroys the dialog.
 */
using System;
using UnityEngine;

public class modal_ask_watch_corps_replay_with_cost : MonoBehaviour {
	public _column_tooltip_need_cost fuelCost;
	public UIButtonEx replayButton;

	/// <summary>
	/// Both ids must be set by whoever opens the dialog before OnReplay runs. NonSerialized keeps
	/// them out of Unity serialization.
	/// </summary>
	[NonSerialized] public string corpsid;
	[NonSerialized] public string historyid;

	// Use this for initialization
	void Start () {
		int fuelAmount = Util_ServerValue.Corps.GetReplayFuelCost ();
		fuelCost.SetColumn (CostValue.Fuel, "img_icon_fuel", fuelAmount.ToString(),
		                    Mode.abs_me.force.fuel < fuelAmount, true);

		replayButton.isEnabled = Mode.abs_me.force.fuel >= fuelAmount;
	}

	// Update is called once per frame
	void Update () {
	}

	void OnReplay() {
		Util.ShowLoadingWait(true);
		
		var req	= new GetCorpsHistory(corpsid, historyid);

		Util.RPC_Send(req, new RPCHandlers (
				delegate(object _req, RPCClient client) {
				Util.ShowLoadingWait(false);
				
				var request = _req as GetCorpsHistory;
				// Only the first record of the response is replayed.
				var corps_history = request.response.corps_history[0];

				CorpsHelper.StartGame(corps_history.attacker, corps_history.defender, null, corps_history.random_seed, corps_history.version, corps_history.max_turn, true);
			}, 
			delegate(object _req, RPCClient client) {
				Util.ShowLoadingWait(false);
			}
		));
	}

	void AnswerCancel() {
		Destroy(gameObject);
	}
}
