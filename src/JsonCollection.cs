using System.Collections.Generic;

/// <summary>
/// Records kept in the order of their id: the game tables of Metadata, read from CSV text, and
/// the player's records in Me, kept up to date from the server's replies.
/// </summary>
public class JsonCollection<K, V> : SortedDictionary<K, V>
{
	public delegate V GetModel(DictReader r);
	public delegate K GetID(V m);

	/// <summary>
	/// Reads each row of the CSV table into a record and keeps it under its id; a row whose id is
	/// already held replaces that record. With clear false the rows are added to what is held.
	/// </summary>
	public void FromString(string text, GetModel getModel, GetID getID, bool clear = true)
	{
		if (clear)
			Clear();

		foreach (DictReader r in DictReader.ReadAll(text))
		{
			V m = getModel(r);
			this[getID(m)] = m;
		}
	}

	/// <summary>
	/// Adds the record, or replaces the one held under the same id.
	/// </summary>
	public void update(K id, V obj)
	{
		this[id] = obj;
	}

	public void remove(K id)
	{
		Remove(id);
	}
}
