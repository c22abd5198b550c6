using UnityEngine;
using System.Collections;

/// <summary>
/// Marks the start of a turn: the turn counter moves to Turn and the battle waits a moment, longer
/// at the start of combat, scaled by battle speed; then func_after is called and the component
/// removes itself.
/// </summary>
public class Scene_TurnStart : MonoBehaviour
{
	public int Turn;
	public bool startCombat;
	public Delegate.VoidDelegate func_after;

	IEnumerator Start()
	{
		if (Turn > 0)
		{
			UT.CombatViewHelper.RefreshTurn(Turn);
		}

		yield return new WaitForSeconds((startCombat ? 1.0f : 0.5f) * ContentsValue.battleSpeed);

		if (func_after != null)
		{
			func_after();
		}
		Destroy(this);
	}
}
