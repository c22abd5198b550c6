/*
 * Drives the deployment panel: leadership used against the maximum, fuel and supply cost, and
 * obstacle or mine counters. Start runs only when unit deployment is enabled and picks a layout by
 * mode. Map editors hide the resource panel and show the defense panel. Ladder, corps and secret
 * weapon combats show resources plus an obstacle counter, and other combats show resources only.
 * Update posts the base combat cost once, and SetTotalFuel and SetTotalSupply later replace it
 * with new totals; all three do nothing while the resource panel is inactive, as in the map-editor
 * layout.
 */
using UnityEngine;

public class _B_Capacity_unit_PC_Anchor : MonoBehaviour
{
    [HideInInspector]
    private Style mStyle = Style.Normal;
	
	public UT.CombatIssue mCombatIssue;
	
	public GameObject Panel_Base;
	public GameObject Panel_DeployResource;
	public GameObject Panel_Obstacle;
	
	// 부대 통솔
	public UILabel mCapacityLabel;
	public UILabel mCapacityMaxLabel;
	
	public UILabel mRequireFuel;
	public UILabel mRequireMunition;
    public UILabel Label_Obstacle;
    public UILabel Label_BonusLeadership;
	
	[System.Serializable]
	public class DefensePanel
	{
		public GameObject Panel;
		public UILabel Label_Obstacle;
		public UILabel Label_Mine;
	}
	public DefensePanel Defense;

    [HideInInspector]
    public int totalLeadership;
    [HideInInspector]
    public int totalFuel;
    [HideInInspector]
    public int totalSupply;

    [HideInInspector]
    public int baseFuel;
    [HideInInspector]
    public int baseSupply;


    public enum Style { Normal, DefenseMap }
    public bool isDefenseMap { get { return mStyle == Style.DefenseMap; } }
    
    public int bonusLeadership { get { return Util_ServerValue.Combat.GetExtraCombatLeadership(); } }
    /// <summary>
    /// A max_unit of 20 with a bonus of 3 gives 23, shown as "/ 23".
    /// </summary>
    public int maxLeadership { get { return mCombatIssue.JCombatType.max_unit + bonusLeadership; } }

	// Use this for initialization
	void Start () 
	{
		if (mCombatIssue.battleState.IsEnable(BattleProperty.DeployUnit))
		{
			mCapacityLabel.text = string.Empty + 0;
			mCapacityMaxLabel.text = "/ " + maxLeadership;

			mRequireFuel.text = totalFuel.ToString();
			mRequireMunition.text = totalSupply.ToString();

            int bonus = bonusLeadership;
            // The bonus label appears only when the bonus is positive.
            UIHelper.SetActive(Label_BonusLeadership.gameObject, bonus > 0);
            if (bonus > 0)
            {
                Label_BonusLeadership.text = "+" + bonus;
            }

            if (ContentsConfig.pvpMapEditor || ContentsConfig.corpsMapEditor)
            {
				mStyle = Style.DefenseMap;

				UIHelper.SetActive(Panel_DeployResource, false);
				
				UIHelper.SetActive(Defense.Panel, true);
				Panel_Base.transform.localPosition = new Vector3(40.0f, 0.0f, 0.0f);

				SetObstacle(0, Util_ServerValue.PVP.MaxMyObstacleCount);
				SetMine(0, Util_ServerValue.PVP.MaxEnemyObstacleCount);
			}
			else if (ContentsConfig.ladderCombatMode || ContentsConfig.corpsCombatMode || ContentsConfig.secretWeaponMode)
            {
				UIHelper.SetActive(Panel_DeployResource, true);
				UIHelper.SetActive(Defense.Panel, false);

				SetObstacle(0, Util_ServerValue.PVP.MaxMyObstacleCount);
            }
			else
			{
				UIHelper.SetActive(Panel_DeployResource, true);
				UIHelper.SetActive(Defense.Panel, false);
				
				Panel_Base.transform.localPosition = new Vector3(40.0f, 0.0f, 0.0f);
				UIHelper.SetActive(Panel_Obstacle, false);
			}
		}
    }
    bool combatCostUpdated = false;
    private void Update()
    {
        if (Panel_DeployResource.activeInHierarchy)
        {
            // This waits until the "topmenu" environment object is active. The flag is set before
            // the null check, so the cost is read only once, even when the combat type has none.
            if (!combatCostUpdated && ObjectTag.IsActive(ObjectType.Environment, "topmenu"))
            {
                combatCostUpdated = true;
                if (mCombatIssue.JCombatType.combat_cost != null)
                {
                    baseFuel = mCombatIssue.JCombatType.combat_cost.fuel;
                    baseSupply = mCombatIssue.JCombatType.combat_cost.supply;

                    Util.AddDropReward(RewardValue.Fuel, baseFuel);
                    Util.AddDropReward(RewardValue.Supply, baseSupply);

                    // These totals match what was posted as drop rewards, so the setters below can
                    // remove exactly this amount.
                    totalFuel = baseFuel;
                    totalSupply = baseSupply;
                    mRequireFuel.text = totalFuel.ToString();
                    mRequireMunition.text = totalSupply.ToString();
                }
            }
        }
    }

    public void UpdateLeadership()
    {
		try
		{
			int curLeadership = 0;
			
			foreach (var item in WarcloudApp.BF.CoreScript.MyFieldUnits.Values)
			{
	            if(item.bunit != null)
	            {
	                // In the battle editor, units nicknamed "npc" and units outside the left area
	                // do not count.
	                if (DebugConfig.isBattleEditor && (item.bunit.jcvalue_.nickname == "npc" || !item.isLeftArea))
	                    continue;
		
	                var type = item.bunit.Type;
	
	                curLeadership += type.jvalue_.leadership;
	            }
			}
			
			mCapacityLabel.text = string.Empty + curLeadership;
			totalLeadership = curLeadership;

            // Reaching or passing the maximum, for example 23 of 23, turns both labels yellow.
            bool leadershipMax = curLeadership >= maxLeadership;
            Color valueColor = leadershipMax ? Color.yellow : Color.white;
            mCapacityLabel.color = valueColor;
            mCapacityMaxLabel.color = valueColor;
        }
		catch (System.Exception e)
		{
            // A failure during the count is only logged.
            if(DebugHelper.enableLog) Debug.LogWarning(e);
		}
	}

	public void SetTotalFuel(int fuel, bool applyDropReward)
	{
		if (Panel_DeployResource.activeInHierarchy)
		{
			if (applyDropReward)
			{
				// The reward sound plays only when the value changes. Going from 100 to 150
				// removes 100, adds 150 and plays it; starting from 0, nothing is removed.
				bool playSound = (totalFuel != fuel);

				int cost = fuel;
				// The old amount is removed before the new one is added.
				if (totalFuel != 0)
				{
					Util.RemoveDropReward(RewardValue.Fuel, totalFuel);
				}
				Util.AddDropReward(RewardValue.Fuel, cost);

				if (playSound)
				{
					Util.PlayRewardSound(RewardValue.Fuel);
				}
			}
			// Without applyDropReward, only the label and the stored total change.
			mRequireFuel.text = string.Empty + fuel;
			totalFuel = fuel;
		}
    }

	public void SetTotalSupply(int supp, bool applyDropReward)
	{
		if (Panel_DeployResource.activeInHierarchy)
		{
			if (applyDropReward)
			{
				bool playSound = (totalSupply != supp);

				int cost = supp;
				if (totalSupply != 0)
				{
					Util.RemoveDropReward(RewardValue.Supply, totalSupply);
				}
				Util.AddDropReward(RewardValue.Supply, cost);

				if (playSound)
				{
					Util.PlayRewardSound(RewardValue.Supply);
				}
			}
			mRequireMunition.text = string.Empty + supp;
			totalSupply = supp;
		}
    }
	
	public UILabel obstacleLabel { get {
			// Ladder, corps and secret weapon combats use the base panel's obstacle label, and
			// every other mode uses the defense panel's label.
			if (ContentsConfig.ladderCombatMode || ContentsConfig.corpsCombatMode || ContentsConfig.secretWeaponMode)
				return Label_Obstacle;
			return Defense.Label_Obstacle;
		}}

	public void SetObstacle(int curCount, int maxCount)
	{
		UILabel label = obstacleLabel;
		label.text = UI.TooltipUtil.GetMinMaxValueString(curCount, maxCount);
		// White while below the limit and yellow at or above it; the mine counter keeps its color.
		label.color = ((curCount < maxCount) ? Color.white : Color.yellow);
	}
	
	public void SetMine(int curCount, int maxCount)
	{
		Defense.Label_Mine.text = UI.TooltipUtil.GetMinMaxValueString(curCount, maxCount);
	}
}
