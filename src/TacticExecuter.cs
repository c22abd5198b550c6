/*
 * Coroutines for each tactic type, all taking a tactic id, target position, force category and
 * target id. Most of them play an effect on the battlefield's tacticTargetFU, wait for it to
 * finish, clear that field and then pass the tactic to CombatSimulator. BombingItem first finds
 * that unit from the target position. Airborne instead waits on its request and on TacticWait,
 * then rebuilds the turn order, while Auto only shows a guide line.
 */
using System.Collections;

public class TacticExecuter
{
	public static IEnumerator Auto(string tacticID, JsonPosition _target, string forceCategory, string _targetid)
	{
		// Range(0,100) yields 0 to 99, so there is a 40 in 100 chance outside the first tutorial
		// and the battle editor.
		if (ContentsConfig.firstTutorialBattle == false && DebugConfig.isBattleEditor == false && UnityEngine.Random.Range(0, 100) < 40)
		{
			WarcloudBattlefield wbf = WarcloudApp.BF.CoreScript;
			wbf.HideTacticDialog();
			// Integer Range excludes its upper bound, so the key suffix is 0 to 4.
			int idx = UnityEngine.Random.Range(0, 5);
			string textKey = "text_tactic_auto_guide_say" + idx;
			// For example, a battle speed of 1 gives a 1.8-second line and wait.
			float showTime = 1.8f * ContentsValue.battleSpeed;
            Util.AddGuideSayPanel(null, textKey, showTime);
            yield return new UnityEngine.WaitForSeconds(showTime);
		} else
		{
			yield return null;
		}
	}

	public static IEnumerator ThrowGrenade(string tacticID, JsonPosition _target, string forceCategory, string _targetid)
	{
		WarcloudBattlefield wbf = WarcloudApp.BF.CoreScript;
		
		// The lattice is cleared before the grenade effect plays.
		wbf.UpdateLattice_Clear();
		
		yield return Util.StartCoroutine(wbf.ShowGrenadeEffect(tacticID, wbf.tacticTargetFU));
		
		wbf.tacticTargetFU = null;
		
		// The forceCategory argument is ignored here and "player" is passed instead.
		CombatSimulator.Instance.Tactic(tacticID, _target, "player", _targetid);	// 서버 서버 시뮬
		
		yield return null;
	}
	
	//////////////////////////////////////////////////////
	
	public static IEnumerator Bombing(string tacticID, JsonPosition _target, string forceCategory, string _targetid)
	{
		WarcloudBattlefield wbf = WarcloudApp.BF.CoreScript;
		
		yield return Util.StartCoroutine(wbf.ShowBombingEffect(tacticID, wbf.tacticTargetFU));
		
		wbf.tacticTargetFU = null;
		
		CombatSimulator.Instance.Tactic(tacticID, _target, "player", _targetid);	// 서버 서버 시뮬
		
		yield return null;
	}
	

	public static IEnumerator BombingItem(string tacticID, JsonPosition _target, string forceCategory, string _targetid)
	{
		WarcloudBattlefield wbf = WarcloudApp.BF.CoreScript;
		// The camera zooms before the unit at the target position is looked up and used as the
		// effect target.
		Util.FitBattleCameraCustomZoom(BattleCameraZoom.MaxZoomCenter);

		wbf.tacticTargetFU = wbf.GetFieldUnit(_target);

		yield return Util.StartCoroutine(wbf.ShowDoraBombingEffect(tacticID, wbf.tacticTargetFU));
		
		wbf.tacticTargetFU = null;
		
		// Unlike the other tactics, this one passes the given force category through to the
		// simulator.
		CombatSimulator.Instance.Tactic(tacticID, _target, forceCategory, _targetid);	// 서버 서버 시뮬
		
		yield return null;
	}
	
	
	public static IEnumerator Heal(string tacticID, JsonPosition _target, string forceCategory, string _targetid)
	{
		WarcloudBattlefield wbf = WarcloudApp.BF.CoreScript;
		
		yield return Util.StartCoroutine(wbf.ShowHealEffect(tacticID, wbf.tacticTargetFU));
		
		wbf.tacticTargetFU = null;
		
		CombatSimulator.Instance.Tactic(tacticID, _target, "player", _targetid);	// 서버 서버 시뮬	

		yield return null;
	}
	
	public static IEnumerator Repair(string tacticID, JsonPosition _target, string forceCategory, string _targetid)
	{
		WarcloudBattlefield wbf = WarcloudApp.BF.CoreScript;
		
		yield return Util.StartCoroutine(wbf.ShowRepairEffect(tacticID, wbf.tacticTargetFU));
		
		wbf.tacticTargetFU = null;
		
		CombatSimulator.Instance.Tactic(tacticID, _target, "player", _targetid);
		
		yield return null;
	}

	public static IEnumerator Airborne(string tacticID, JsonPosition _target, string forceCategory, string _targetid)
	{
		WarcloudBattlefield wbf = WarcloudApp.BF.CoreScript;
        yield return Util.StartCoroutine(wbf.RequestAirborne(_target, _targetid));
        yield return Util.StartCoroutine(CombatSimulator.Instance.TacticWait(tacticID, _target, _targetid));

        wbf.ClearUnitOrders();
        // Turn orders are rebuilt from the current combat's battle order only after the simulator
        // has finished waiting.
        wbf.RefreshBattleTurnOrders(Mode.CurrentCombat.jvalue_.battle_order, true);

        yield return null;
    }
}
