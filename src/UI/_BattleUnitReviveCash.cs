/*
 * A click handler on the combat result dialog that spends cash to heal or revive one unit. Clicks
 * are ignored while combat completion is pending or the cash check fails. A unit with hp above
 * zero is healed, and any other unit is revived. UpdateRevivedUnit copies the given unit's hp into
 * jcu_ and refreshes the owner's wounded list.
 */
using System.Collections;
using System.Collections.Generic;
using UT;

namespace UI
{
	public class _BattleUnitReviveCash : ClickHandler<CombatResultDialogBase>
	{
		public string				combatid_;
		public JsonCombatUnit		jcu_;
		public int					reqcash_;

        protected override IEnumerator OnClickTarget()
        {
            if (CombatNetworkHelper.isWaitingsCompleteCombat)
                yield break;

            if (Helper.View.CheckEnoughCash(reqcash_, true))
            {
                if (0 < jcu_.hp)
                {
                    CombatNetworkHelper.SendHealCash(jcu_, this);
                }
                else
                {
                    CombatNetworkHelper.SendReviveCash(combatid_, jcu_, this);
                }
            }

            yield return null;
        }

		public void UpdateRevivedUnit(JsonCombatUnit _revivedUnit)
		{
			jcu_.hp = _revivedUnit.hp;

			// The wounded list is cleared before the unit is removed, then rebuilt afterwards.
			Owner.ClearWoundedUnits();
			Owner.RemoveUnit(_revivedUnit);
			Owner.UpdateWoundedUnits();
		}
	}
}
