/*
 * Start looks through the ammo types for the first one that a building has finished making, shows
 * it and keeps that building's id; with none, the charge button is disabled. OnCharge sends that
 * id once and shows the loading wait until the reply comes.
 */
using UnityEngine;

/// <summary>
/// Charges the corps with a bomb one of the player's buildings has finished making.
/// </summary>
public class modal_corps_charge_bomb : MonoBehaviour
{
	public UISprite bombSprite;
	public UILabel bombName;
	public UIButtonEx chargeButton;

	private string mBuildingId = string.Empty;
	private bool requested = false;

	void Start()
	{
		foreach (JsonAmmoType jat in Mode.meta.ammoTypes.Values)
		{
			string buildingId = Util.GetBuildingFinishedBuildItem("AmmoType", jat.id);
			if (!string.IsNullOrEmpty(buildingId))
			{
				mBuildingId = buildingId;
				bombSprite.spriteName = jat.sprite;
				bombName.text = jat.name;
				break;
			}
		}

		if (string.IsNullOrEmpty(mBuildingId))
		{
			bombName.text = LangConf.GetText("corps_charge_bomb_none");
		}
		chargeButton.isEnabled = !string.IsNullOrEmpty(mBuildingId);
	}

	void OnCharge()
	{
		if (requested || string.IsNullOrEmpty(mBuildingId))
			return;

		requested = true;
		Util.ShowLoadingWait(true);

		Util.RPC_Send(new ChargeCorpsTactic(mBuildingId), new RPCHandlers(
			delegate(object r, RPCClient client) {
				requested = false;
				Util.ShowLoadingWait(false);

				var res = r as ChargeCorpsTactic;
				// A reply that carries the corps replaces CorpsHelper's copy; on success the
				// dialog closes either way.
				if (res.response != null && res.response.corps != null)
				{
					CorpsHelper.UpdateCorps(res.response.corps);
				}
				OnClose();
			},
			delegate(object r, RPCClient client) {
				// On failure the dialog stays open and requested is cleared, so the charge can be
				// sent again.
				requested = false;
				Util.ShowLoadingWait(false);
			}));
	}

	void OnClose()
	{
		Destroy(gameObject);
	}
}
