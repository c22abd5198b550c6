/*
 * Looks up the current player's unit, building or neighbor by id in the dictionaries on Mode.me,
 * returning null instead of throwing when the id is absent.
 */
namespace Helper
{
	public static class Model
	{
		public static class Me
		{
			public static JsonUnit Unit(int _id)
			{
				JsonUnit unit = null;
				if(Mode.me.units.TryGetValue(_id,out unit) == true) return unit;
				return null;
			}
			public static JsonBuilding Building(int _id)
			{
				JsonBuilding building = null;
				if(Mode.me.buildings.TryGetValue(_id,out building) == true) return building;
				return null;
			}
			public static JsonNeighbor Neighbor(string _id)
			{
				JsonNeighbor neighbor = null;
				if(Mode.me.neighbors.TryGetValue(_id,out neighbor) == true) return neighbor;
				return null;
			}
		}
	}
}
