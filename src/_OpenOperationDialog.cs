/*
 * Handles a click that opens the operation screen, or resumes a pending combat instead.
 * OnClickTarget drops clicks within one second of the last accepted one, clicks outside the
 * in-game phase and clicks while an operation dialog is already tagged active, then passes
 * GoOperation to a confirmation check. CO_GoOperation starts an unfinished combat or the next wave
 * of a total war in progress, and opens the operation dialog only when neither exists.
 */
using UnityEngine;
using System.Collections;

using UI;

/** Combat
 */
public class _OpenOperationDialog : ClickHandler<_main_menu_btns_Anchor> {
    
    /// <summary>
    /// Real time of the last accepted click; -1 means none yet, so the first click always passes
    /// the one-second guard.
    /// </summary>
    private float clickTime = -1;
	protected override IEnumerator OnClickTarget() {        
        if (clickTime >= 0 && Time.realtimeSinceStartup - clickTime < 1.0f) {
            // prevent doouble click
            yield break;
        }

        if(WarcloudApp.Main.Script.phase != _Main.Phase.InGame) { yield break; }

        // 작전 창이 이미 열려 있으면 열지 않음
        if( ObjectTag.IsActive(ObjectType.Dialog, "operation") ) { yield break; }

        // Stamped only after every guard passes, so rejected clicks don't extend the one-second
        // window.
        clickTime = Time.realtimeSinceStartup;
        
        Util.DeselectAll(gameObject);

		yield return null;

        UT.CombatViewHelper.CheckGoOperation(new Helper.View.SimpleAskDialog.Delegate (this.GoOperation));
	}

    private void GoOperation() {
        this.StartCoroutine(this.CO_GoOperation());
    }
    private System.Collections.IEnumerator CO_GoOperation() {
        Util.PushActionHistory ("CO_GoOperation");

        // 최초 시작 : 과거 완료되지 못한 전투가 있는지 체크하고 전투 재개 여부를 사용자에게 묻는다.
        UT.CombatIssue combat_issue = Util.CheckCombatsUnderway();
        
        // 그래도 전투가 계속된다면 defense인지 체크 해서 다음전투 처리
        if (combat_issue == null) {
            
            JsonTotalWar total_war = DefenseHelper.getTotalWarInProgress();
            if (total_war != null) {
                
                // 다음 wave를 위한 combat_type 구하기
                if (string.IsNullOrEmpty(total_war.last_wave) == false) {
                    
                    //
                    // 이전 웨이브 정보를 토대로
                    //
                    JsonCombatType jct = UT.CombatHelper.GetCombatTypeById(total_war.last_wave);
                    if (jct != null) {
                        
                        //
                        // 다음 웨이브의 CombatType을 구한다.
                        //
                        JsonCombatType this_wave_CombatType = DefenseHelper.getTotalWarCombatType(jct.combat_group_type, jct.wave + 1);
                        // Example: if last_wave names a combat type with wave 2, this asks for
                        // wave 3 of the same combat group; if none is returned, combat_issue stays
                        // null and the operation dialog opens below.
                        if (this_wave_CombatType != null)
                        {
                            combat_issue = new UT.CombatIssue();
                            combat_issue.Reset (this_wave_CombatType);
                        }
                        
                    } else {
                        Debug.LogError("something is wrong!! last_wave is invalid = " + total_war.last_wave);
                    }
                }
            }
        }
        
        if (combat_issue != null) {
            
			Tutorial.SendEvent(Tutorial.Event.ContinueCombat);
			// Waits for the combat start to finish, then leaves without opening the operation
			// dialog.
			yield return Util.StartCoroutine (_StartCombatHandler.CO_StartCombat(combat_issue));

            yield break;
        }
		
		Owner.OpenOperationDialog ();
	}
}
