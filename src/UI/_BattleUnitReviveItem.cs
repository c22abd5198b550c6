/*
 * A click handler that heals or revives one unit with an item. There is no cash check, and clicks
 * are ignored while combat completion is pending. Units with hp above zero are healed and others
 * revived. UpdateRevivedUnit copies the new hp and rebuilds the owner's wounded list.
 */
using System.Collections;
using System.Collections.Generic;
using UT;

namespace UI
{
	public class _BattleUnitReviveItem : ClickHandler<CombatResultDialogBase>
	{
		public string				combatid_;
		public JsonCombatUnit		jcu_;

        protected override IEnumerator OnClickTarget()
        {
            if (CombatNetworkHelper.isWaitingsCompleteCombat)
                yield break;

            if (0 < jcu_.hp)
            {
                CombatNetworkHelper.SendHealItem(jcu_, this);
            }
            else
            {
                CombatNetworkHelper.SendReviveItem(combatid_, jcu_, this);
            }

            yield return null;
        }

		public void UpdateRevivedUnit(JsonCombatUnit _revivedUnit)
		{
			jcu_.hp = _revivedUnit.hp;

			Owner.ClearWoundedUnits();
			Owner.RemoveUnit(_revivedUnit);
			Owner.UpdateWoundedUnits();
		}
	}
}
