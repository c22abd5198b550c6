// One of the game's npc players, as NPCConfig holds them by id.
public class NPC
{
	public string id;
	public string nickname;
	public string sprite;
}
