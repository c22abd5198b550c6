namespace UT
{
	public static class CombatObjectHelper
	{
		/// <summary>
		/// The battle record of an obstacle placed on the field, as CombatSimulator makes them: an
		/// instance without hp gets its type's hp, and one holding a resource keeps its own hp as
		/// the maximum.
		/// </summary>
		public static JsonCombatObstacle CreateCombatObstacle(int id, JsonCombatObstacleInstance obs, bool isCorpsCombat)
		{
			JsonCombatObstacleType type = Mode.meta.combatObstacleTypes[obs.obstacle_type];
			bool hasResource = !string.IsNullOrEmpty(obs.resource);

			JsonCombatObstacle jco = new JsonCombatObstacle();
			jco.id = isCorpsCombat ? obs.id : id;
			jco.key = "o" + id;
			jco.obstacle_type = obs.obstacle_type;
			jco.x = obs.x;
			jco.y = obs.y;
			jco.hp = (obs.hp > 0) ? obs.hp : type.hp;
			jco.hp_max = (!hasResource) ? type.hp : obs.hp;
			jco.resource = obs.resource;
			jco.amount = obs.amount;
			return jco;
		}
	}
}
