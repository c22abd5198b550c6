using System.Collections.Generic;

/// <summary>
/// The game's own characters by user id (the ids that UIHelper.isNPC knows).
/// </summary>
public class NPCConfig : Dictionary<string, NPC>
{
	public static readonly NPCConfig Instance = new NPCConfig();

	NPCConfig()
	{
		Add(new NPC { id = "patton", nickname = "Patton", sprite = "img_mission_npc_1" });
		Add(new NPC { id = "rommel", nickname = "Rommel", sprite = "img_mission_npc_2" });
		Add(new NPC { id = "admin", nickname = "Admin", sprite = "warstory" });
	}

	void Add(NPC npc)
	{
		Add(npc.id, npc);
	}

	/// <summary>
	/// The shown name of an NPC; any other id is given back as it is.
	/// </summary>
	public string GetNPCName(string user_id)
	{
		NPC npc;
		return TryGetValue(user_id, out npc) ? npc.nickname : user_id;
	}
}
