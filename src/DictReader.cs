using System.Collections.Generic;
using System.Globalization;
using System.Text;

/// <summary>
/// One row of a CSV table, its cells found by column name. The first line of the table names the
/// columns. A cell may be quoted; inside quotes a doubled quote stands for one quote, and commas
/// and line breaks belong to the cell. Unquoted cells are trimmed and empty lines are skipped.
/// A cell that holds a list has one entry a line.
/// </summary>
public class DictReader
{
	private Dictionary<string, string> mCells;

	private DictReader(Dictionary<string, string> cells)
	{
		mCells = cells;
	}

	/// <summary>
	/// The rows of the table in order.
	/// </summary>
	public static List<DictReader> ReadAll(string text)
	{
		List<DictReader> rows = new List<DictReader>();
		List<List<string>> records = ReadRecords(text);
		if (records.Count == 0)
			return rows;

		List<string> header = records[0];
		for (int i = 1; i < records.Count; i++)
		{
			Dictionary<string, string> cells = new Dictionary<string, string>();
			List<string> record = records[i];
			for (int c = 0; c < header.Count && c < record.Count; c++)
				cells[header[c]] = record[c];
			rows.Add(new DictReader(cells));
		}
		return rows;
	}

	public bool ContainsKey(string key)
	{
		return mCells.ContainsKey(key);
	}

	/// <summary>
	/// The cell of the column, or an empty string when the table has no such column.
	/// </summary>
	public string this[string key]
	{
		get {
			string value;
			if (mCells.TryGetValue(key, out value))
				return value;
			return string.Empty;
		}
	}

	/// <summary>
	/// The cell, or null when the table has no such column.
	/// </summary>
	public void Read(string key, out string value)
	{
		if (!mCells.TryGetValue(key, out value))
			value = null;
	}

	/// <summary>
	/// Each Read that takes a default gives it for a missing column or an empty cell.
	/// </summary>
	public void Read(string key, out string value, string defaultValue)
	{
		value = IsBlank(key) ? defaultValue : mCells[key];
	}

	public void Read(string key, out int value)
	{
		Read(key, out value, 0);
	}

	public void Read(string key, out int value, int defaultValue)
	{
		value = IsBlank(key) ? defaultValue : int.Parse(mCells[key].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// Null for a missing column or an empty cell.
	/// </summary>
	public void Read(string key, out int? value)
	{
		if (IsBlank(key))
			value = null;
		else
			value = int.Parse(mCells[key].Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture);
	}

	public void Read(string key, out float value)
	{
		value = IsBlank(key) ? 0f : float.Parse(mCells[key].Trim(), NumberStyles.Float, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// "true" or "false" in any case, or a number that is true when not 0. Blank is false.
	/// </summary>
	public void Read(string key, out bool value)
	{
		if (IsBlank(key))
		{
			value = false;
			return;
		}
		string cell = mCells[key].Trim();
		if (!bool.TryParse(cell, out value))
			value = int.Parse(cell, NumberStyles.Integer, CultureInfo.InvariantCulture) != 0;
	}

	/// <summary>
	/// The lines of the cell; see Split.
	/// </summary>
	public void Read(string key, out string[] value)
	{
		value = Split(this[key]);
	}

	/// <summary>
	/// One item a line: "kind id [count [arg]]", for example "GameItemType cash-100 2"; count is 1
	/// when left out.
	/// </summary>
	public void Read(string key, out JsonGenericItem[] value)
	{
		string[] lines = Split(this[key]);
		value = new JsonGenericItem[lines.Length];
		for (int i = 0; i < lines.Length; i++)
		{
			string[] parts = lines[i].Split(new char[] { ' ', '\t' }, 4, System.StringSplitOptions.RemoveEmptyEntries);
			JsonGenericItem item = new JsonGenericItem();
			item.kind = parts[0];
			item.id = parts.Length > 1 ? parts[1] : null;
			item.count = parts.Length > 2 ? int.Parse(parts[2], NumberStyles.Integer, CultureInfo.InvariantCulture) : 1;
			item.arg = parts.Length > 3 ? parts[3].Trim() : null;
			value[i] = item;
		}
	}

	/// <summary>
	/// The entries of a list cell, one a line, trimmed; blank lines are dropped, and an empty or
	/// null cell gives an empty array.
	/// </summary>
	public static string[] Split(string value)
	{
		List<string> entries = new List<string>();
		if (value != null)
		{
			foreach (string line in value.Split('\n'))
			{
				string entry = line.Trim();
				if (entry.Length > 0)
					entries.Add(entry);
			}
		}
		return entries.ToArray();
	}

	private bool IsBlank(string key)
	{
		string value;
		return !mCells.TryGetValue(key, out value) || value.Trim().Length == 0;
	}

	// Cuts the text into records of cells.
	private static List<List<string>> ReadRecords(string text)
	{
		List<List<string>> records = new List<List<string>>();
		List<string> record = new List<string>();
		StringBuilder cell = new StringBuilder();
		bool quoted = false;
		bool wasQuoted = false;

		for (int i = 0; i <= text.Length; i++)
		{
			char ch = i < text.Length ? text[i] : '\n';
			if (quoted)
			{
				if (ch != '"')
					cell.Append(ch);
				else if (i + 1 < text.Length && text[i + 1] == '"')
					cell.Append(text[++i]);
				else
					quoted = false;
			}
			else if (ch == '"' && !wasQuoted && cell.ToString().Trim().Length == 0)
			{
				cell.Length = 0;
				quoted = true;
				wasQuoted = true;
			}
			else if (ch == ',' || ch == '\r' || ch == '\n')
			{
				record.Add(wasQuoted ? cell.ToString() : cell.ToString().Trim());
				cell.Length = 0;
				wasQuoted = false;
				if (ch == ',')
					continue;

				if (ch == '\r' && i + 1 < text.Length && text[i + 1] == '\n')
					i++;
				// A line with nothing on it is no record.
				if (record.Count > 1 || record[0].Length > 0)
					records.Add(record);
				record = new List<string>();
			}
			else if (!wasQuoted)
			{
				cell.Append(ch);
			}
		}
		return records;
	}
}
