/*
 * UpdateEnemies must run first: it fills the enemy labels, selects the clamped default slot and
 * loads the available bombing tactics, starting with the first. After that, the OnEnemy0 to
 * OnEnemy4 and OnNextBomb clicks change the choice, and OnConfirm or OnCancel report it through
 * Answer. Answer destroys the dialog before it calls the listener.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Picks the bomb tactic the corps drops and which enemy of the lineup it falls on. The choice
/// goes to OnClickListener; a cancel sends order -1. Tagged "corps_change_bomb".
/// </summary>
public class modal_corps_change_bomb : MonoBehaviour
{
	public delegate void ClickListener(string tacticType, int order, bool isCancel);

	public UILabel titleLabel;
	public UISprite bombSprite;
	public UILabel bombName;
	public UILabel[] enemyLabels;
	public GameObject[] enemySelected;

	[System.NonSerialized] public bool isAttackMode;
	[System.NonSerialized] public ClickListener OnClickListener;

	private List<string> tactics;
	private int tacticIndex = 0;
	private int selectedOrder = 0;
	private bool answered = false;

	public void UpdateEnemies(string[] enemies, int default_order)
	{
		titleLabel.text = LangConf.GetText(isAttackMode ? "corps_change_bomb_attack_title" : "corps_change_bomb_defense_title");

		for (int i = 0; i < enemyLabels.Length; i++)
		{
			enemyLabels[i].text = (enemies != null && i < enemies.Length) ? enemies[i] : string.Empty;
		}
		// With five labels, a default of 7 selects slot 4 and a negative default selects slot 0.
		SelectOrder(Mathf.Clamp(default_order, 0, enemyLabels.Length - 1));

		tactics = Util.GetAvailableBombingTactic();
		tacticIndex = 0;
		UpdateBomb();
	}

	void UpdateBomb()
	{
		JsonTacticType jtt;
		// A tactic id missing from the meta tacticTypes shows the same "none" text as an empty
		// list.
		if (tactics.Count > 0 && Mode.meta.tacticTypes.TryGetValue(tactics[tacticIndex], out jtt))
		{
			bombSprite.spriteName = jtt.sprite;
			bombName.text = jtt.name;
		}
		else
		{
			bombSprite.spriteName = string.Empty;
			bombName.text = LangConf.GetText("corps_change_bomb_none");
		}
	}

	void SelectOrder(int order)
	{
		selectedOrder = order;
		for (int i = 0; i < enemySelected.Length; i++)
		{
			UIHelper.SetActive(enemySelected[i], i == order);
		}
	}

	void OnEnemy0() { SelectOrder(0); }
	void OnEnemy1() { SelectOrder(1); }
	void OnEnemy2() { SelectOrder(2); }
	void OnEnemy3() { SelectOrder(3); }
	void OnEnemy4() { SelectOrder(4); }

	void OnNextBomb()
	{
		if (tactics.Count > 0)
		{
			// Cycles through the tactics: with three of them the index goes 0, 1, 2 and then back
			// to 0.
			tacticIndex = (tacticIndex + 1) % tactics.Count;
			UpdateBomb();
		}
	}

	void OnConfirm()
	{
		// With no tactic to drop, confirming acts as a cancel.
		if (tactics.Count == 0)
		{
			OnCancel();
			return;
		}
		Answer(tactics[tacticIndex], selectedOrder, false);
	}

	void OnCancel()
	{
		Answer(string.Empty, -1, true);
	}

	// answered allows only one answer per dialog.
	void Answer(string tacticType, int order, bool isCancel)
	{
		if (answered)
			return;
		answered = true;

		Destroy(gameObject);
		if (OnClickListener != null)
		{
			OnClickListener(tacticType, order, isCancel);
		}
	}
}
