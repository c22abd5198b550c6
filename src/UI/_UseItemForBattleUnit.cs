namespace UI
{
    public class _UseItemForBattleUnit : _UseItemForTacticBase<BattleUnitHandler>
    {
    }
}
