/*
 * Fills the promote or demote panel for one unit and turns a press into a PromoteUnit or
 * DemoteUnit request. Offers are read from the unit's next_abilities through GetOffer. Both
 * SetUnit and SelectAbility call it, so a button only shows, and only acts, for an offer that
 * exists. On success the force is updated before the dialog hides.
 */
using UnityEngine;

/// <summary>
/// Promotes a unit with one of the abilities it is offered, or demotes a promoted one. The first
/// offer is free, the others take intel items. The owner hears OnPromoteComplete or
/// OnDemoteComplete with the new unit, or OnPromoteCancel or OnDemoteCancel. Tagged
/// "unit_promote".
/// </summary>
public class unit_promote_dialog : MonoBehaviour {
	public enum Type {
		Promote,
		Demote,
	}

	public UILabel Label_Title;
	public UILabel Label_Desc;
	public GameObject Panel_Promote;
	public GameObject Panel_Demote;
	public GameObject[] Button_Abilities;
	public UISprite[] Sprite_Abilities;
	public UILabel[] Label_Abilities;
	public UILabel[] Label_ItemCounts;

	private JsonUnit mUnit;
	private Type mType;
	private GameObject mOwner;
	private bool requested = false;

	public void SetUnit(JsonUnit ju, Type type, GameObject owner) {
		mUnit = ju;
		mType = type;
		mOwner = owner;

		bool promote = type == Type.Promote;
		UIHelper.SetActive(Panel_Promote, promote);
		UIHelper.SetActive(Panel_Demote, !promote);
		Label_Title.text = LangConf.GetText(promote ? "text_unit_promote_title" : "text_unit_demote_title");
		Label_Desc.text = LangConf.GetText(promote ? "text_unit_promote_desc" : "text_unit_demote_desc");

		if (promote) {
			// Sprite_Abilities, Label_Abilities and Label_ItemCounts are read at the same index as
			// Button_Abilities, so they must be at least as long. Buttons past the number of
			// offers are hidden.
			for (int i = 0; i < Button_Abilities.Length; i++) {
				JsonUnitAbilityType abilityType = GetOffer(i);
				UIHelper.SetActive(Button_Abilities[i], abilityType != null);
				if (abilityType != null) {
					Sprite_Abilities[i].spriteName = UI.TooltipUtil.GetAbilityIcon(abilityType.ability);
					Label_Abilities[i].text = "+" + abilityType.ability.bonus;
					// The item count is looked up by slot position, not by ability.
					Label_ItemCounts[i].text = Util_ServerValue.GetUnitPromoteItemCount(i).ToString();
				}
			}
		}
	}

	JsonUnitAbilityType GetOffer(int index) {
		// No list, or an index past its end, gives null: with two offers, index 2 is null and its
		// button stays hidden.
		if (mUnit.next_abilities == null || index >= mUnit.next_abilities.Length) {
			return null;
		}
		return Util_ServerValue.GetAbilityType(mUnit.next_abilities[index]);
	}

	void OnAbility0() { SelectAbility(0); }
	void OnAbility1() { SelectAbility(1); }
	void OnAbility2() { SelectAbility(2); }

	void SelectAbility(int index) {
		// A pending answer or an empty slot makes the press do nothing.
		if (requested || GetOffer(index) == null) {
			return;
		}

		int need = Util_ServerValue.GetUnitPromoteItemCount(index);
		// When the inventory holds fewer promote items than the slot needs, a notice shows and no
		// request is sent.
		if (Util.GetItemCountInInventory(Util_ServerValue.GetUnitPromoteItemID()) < need) {
			Helper.View.Modal.ShowSimpleConfirm("text_unit_promote_need_item", null);
			return;
		}

		Send(new PromoteUnit(mUnit.id, mUnit.next_abilities[index]));
	}

	void OnDemote() {
		if (requested) {
			return;
		}
		Send(new DemoteUnit(mUnit.id));
	}

	void Send(RPCRequest req) {
		// requested stays set until either handler runs, so presses are ignored meanwhile. Both
		// handlers also drop the loading wait.
		requested = true;
		Util.ShowLoadingWait(true);

		Util.RPC_Send(req, new RPCHandlers(
			delegate(object r, RPCClient client) {
				requested = false;
				Util.ShowLoadingWait(false);

				// The reply's type tells promote from demote, so one handler serves both requests.
				JsonUnit ju = (r is PromoteUnit) ? ((PromoteUnit)r).response.unit : ((DemoteUnit)r).response.unit;
				Helper.Net.update_force(client.me.force);
				Close();
				if (mOwner != null) {
					mOwner.SendMessage(mType == Type.Promote ? "OnPromoteComplete" : "OnDemoteComplete", ju, SendMessageOptions.DontRequireReceiver);
				}
			},
			delegate(object r, RPCClient client) {
				requested = false;
				Util.ShowLoadingWait(false);
			}));
	}

	void OnCancel() {
		Close();
		if (mOwner != null) {
			mOwner.SendMessage(mType == Type.Promote ? "OnPromoteCancel" : "OnDemoteCancel", SendMessageOptions.DontRequireReceiver);
		}
	}

	void Close() {
		// Closing only deactivates the object, and SetUnit can fill it again.
		UIHelper.SetActive(gameObject, false);
	}
}
