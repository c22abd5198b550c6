/*
 * A click handler that revives all wounded units of a combat at once for cash, after the
 * pending-completion and cash checks pass. UpdateRevivedUnit rebuilds the wounded list around the
 * returned units.
 */
using System.Collections;
using System.Collections.Generic;
using UT;

namespace UI
{
	public class _BattleUnitReviveTotal : ClickHandler<CombatResultDialogBase>
	{
		public JsonCombatStatus		combat_;
		public int					reqcash_;
		public List<int>			units_;

        protected override IEnumerator OnClickTarget()
        {
            if (CombatNetworkHelper.isWaitingsCompleteCombat)
                yield break;

            if (Helper.View.CheckEnoughCash(reqcash_, true))
            {
                CombatNetworkHelper.SendReviveTotal(combat_.id, this);
            }

            yield return null;
        }

		public void UpdateRevivedUnit(JsonCombatUnit[] _revivedUnits)
		{
			Owner.ClearWoundedUnits();
			foreach (var _revivedUnit in _revivedUnits)
			{
				Owner.RemoveUnit(_revivedUnit);
				// Each returned unit replaces the entry under its own id in the first force's
				// units.
				combat_.forces[0].units[_revivedUnit.id] = _revivedUnit;
			}
			Owner.UpdateWoundedUnits();
		}
	}
}
