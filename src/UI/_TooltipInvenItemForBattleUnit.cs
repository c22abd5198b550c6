/*
 * The inventory item tooltip of the tactic base, used for the battle unit list.
 */
namespace UI
{
    public class _TooltipInvenItemForBattleUnit : _TooltipInvenItemForTacticBase<BattleUnitHandler>
    {
    }
}
