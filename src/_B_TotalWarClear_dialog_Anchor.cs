using UnityEngine;
using System.Collections;

public class _TotalWarNextWave : UI.ClickHandler<_B_TotalWarClear_dialog_Anchor>
{
	protected override IEnumerator OnClickTarget()
	{
		Owner.NextWave();
		yield return null;
	}
}

public class _TotalWarRetreat : UI.ClickHandler<_B_TotalWarClear_dialog_Anchor>
{
	protected override IEnumerator OnClickTarget()
	{
		Owner.Retreat();
		yield return null;
	}
}

/// <summary>
/// Shown when a total war wave is cleared: the wave's score and resource reward, then either the
/// next wave or a retreat to the base.
/// </summary>
public class _B_TotalWarClear_dialog_Anchor : MonoBehaviour
{
	public UILabel Label_Wave;
	public UILabel Label_Score;
	public UILabel Label_RewardFuel;
	public UILabel Label_RewardSupply;
	public GameObject Button_Next;
	public GameObject Button_Retreat;

	[HideInInspector]
	public CombatScore combatScore;
	[HideInInspector]
	public JsonCombatStatus combatStatus;
	[HideInInspector]
	public int rewardValue_Fuel;
	[HideInInspector]
	public int rewardValue_Supply;

	private JsonCombatType nextWave = null;
	private bool answered = false;

	/// <summary>
	/// The fields are set by UT.CombatViewHelper right after the prefab is added, before this runs.
	/// </summary>
	void Start()
	{
		UI.ClickHandler<_B_TotalWarClear_dialog_Anchor>.AttachScript<_TotalWarNextWave>(Button_Next, this);
		UI.ClickHandler<_B_TotalWarClear_dialog_Anchor>.AttachScript<_TotalWarRetreat>(Button_Retreat, this);

		JsonCombatType combatType = UT.CombatHelper.GetCombatTypeById(combatStatus.combat_type);
		if (combatType != null)
		{
			Label_Wave.text = combatType.wave.ToString();
			nextWave = DefenseHelper.getTotalWarCombatType(combatType.combat_group_type, combatType.wave + 1);
		}
		// The last wave has no next one to go on to.
		UIHelper.SetActive(Button_Next, nextWave != null);

		if (combatScore != null)
		{
			Label_Score.text = combatScore.scores[(int)CombatScore.Score.Total].ToString();
		}
		Label_RewardFuel.text = "+" + rewardValue_Fuel;
		Label_RewardSupply.text = "+" + rewardValue_Supply;
	}

	public void NextWave()
	{
		if (answered || nextWave == null)
		{
			return;
		}
		answered = true;

		DefenseHelper.StartDefense(nextWave.id, false);
		Destroy(gameObject);
	}

	/// <summary>
	/// Success or failure of the retreat both go back to the base.
	/// </summary>
	public void Retreat()
	{
		if (answered)
		{
			return;
		}
		answered = true;

		DefenseHelper.RetreatTotalWar(ReturnBasecamp, ReturnBasecamp);
	}

	void ReturnBasecamp()
	{
		Util.StartCoroutine(CO_ReturnBasecamp());
	}

	IEnumerator CO_ReturnBasecamp()
	{
		WarcloudApp.Main.Script.ShowLoadingSceneToBasecamp();
		// The short wait lets the loading scene appear before the basecamp reload starts.
		yield return new WaitForSeconds(0.3f);
		Helper.View.ReloadBasecamp(true);
	}
}
