using UnityEngine;

/// <summary>
/// Battle tooltips and help panels made once per battle load and shared by the battle scripts;
/// every field stays null until _Main.LoadBattlefieldUI makes it.
/// </summary>
public class _BattlefieldSharedObjects
{
	public GameObject DeployUnitCommand;

	public GameObject ExchangePurchase;

	public GameObject BattleCommand;

	public GameObject BattleEditCommand;

	public GameObject BottomHelp;

	public GameObject CenterHelp;
}
