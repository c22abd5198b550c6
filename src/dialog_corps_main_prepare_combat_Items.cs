/*
 * Click handlers for the editor's two cell lists. A deploy cell click empties and selects a slot.
 * A candidate click puts its force into the selected slot, removing it from any other slot first,
 * then selects the next empty one. The player's own force is locked except in defense editing.
 */
using UnityEngine;

internal class _prepare_corps_select_deploy_item:MonoBehaviour{

	public dialog_corps_main_prepare_combat Owner;
	corps_list_item listItem;
	void Start()
	{
		listItem = GetComponent<corps_list_item>();
	}

	void OnClick()
	{
		if(null != listItem._force
		   && listItem._force.user_id == Mode.abs_me.account.id
		   && !Owner.isDefenseEditingMode)
		{
			Util.ShowMessageBox(LangConf.GetText("text_corps_cannot_change_my_force_order"));
			return;
		}
		if(listItem.isDisabledCell)
		{
			return;
		}

		// A selected but unfilled slot is emptied before the new one is selected.
		if(null != Owner.GetSelectedDeployCell())
		{
			Owner.GetSelectedDeployCell().SetEmpty();
			Owner.SetSelectDeployCell(null);
		}
		if(null == listItem._force)
		{
		}
		else
		{

			listItem.SetEmpty();
			// Recolours the candidates through SendMessage, since that method is private to the
			// owner.
			Owner.SendMessage("UpdateCandidateBGColors");
		}
		Owner.SetSelectDeployCell(listItem);
	}
}

internal class _prepare_corps_select_candidate_item:MonoBehaviour{
	
	public dialog_corps_main_prepare_combat Owner;
	corps_list_item listItem;
	void Start()
	{
		listItem = GetComponent<corps_list_item>();
	}
	
	void OnClick()
	{
		if(listItem._force.user_id == Mode.abs_me.account.id
		   && !Owner.isDefenseEditingMode)
		{
			Util.ShowMessageBox(LangConf.GetText("text_corps_cannot_change_my_force_order"));
			return;
		}
		// A slot must be selected first; the force leaves any slot it already occupies, so it is
		// never deployed twice.
		if(null != Owner.GetSelectedDeployCell())
		{
			corps_list_item deployedCell = Owner.GetDeployedCell(listItem._force.id);
			if(null != deployedCell)
			{
				deployedCell.SetEmpty();
			}
			

			Owner.GetSelectedDeployCell().SetForce(listItem._force);
			Owner.SetSelectDeployCell(null);
			Owner.AutoDeployCellSelect();
		}
		else
		{
			Util.ShowMessageBox(LangConf.GetText("text_corps_select_deploy_cell_first"));
		}
	}
}
