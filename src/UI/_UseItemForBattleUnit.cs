/*
 * The battle unit list's item use, which counts as always usable.
 */
namespace UI
{
    public class _UseItemForBattleUnit : _UseItemForTacticBase<BattleUnitHandler>
    {
        public override bool IsAlwaysUsable() { return true; }
    }
}
