using System.Collections.Generic;

/// <summary>
/// The lines units can say, by id, and the same lines grouped by their kind: the id without its
/// trailing number, so "chat-attack-1" and "chat-attack-2" are both of kind "chat-attack".
/// </summary>
public class UnitChatCollection : JsonCollection<string, JsonUnitChat>
{
	private Dictionary<string, List<JsonUnitChat>> mByKind = new Dictionary<string, List<JsonUnitChat>>();

	/// <summary>
	/// Rebuilds the groups from the lines held; call it after the table has been read.
	/// </summary>
	public void Organize()
	{
		mByKind.Clear();
		foreach (JsonUnitChat chat in Values)
		{
			string kind = GetKind(chat.id);
			List<JsonUnitChat> list;
			if (!mByKind.TryGetValue(kind, out list))
			{
				list = new List<JsonUnitChat>();
				mByKind.Add(kind, list);
			}
			list.Add(chat);
		}
	}

	private static string GetKind(string id)
	{
		int i = id.Length;
		while (i > 0 && char.IsDigit(id[i - 1]))
			i--;
		if (i < id.Length && i > 0 && (id[i - 1] == '-' || id[i - 1] == '_'))
			return id.Substring(0, i - 1);
		return id;
	}
}
