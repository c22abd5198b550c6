// Stands in for LumenWorks' CsvReader: reads CSV records one at a time, fields found by header name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace LumenWorks.Framework.IO.Csv
{
	/// <summary>
	/// Reads comma-separated records from a text reader. A field may be quoted; inside quotes a
	/// doubled quote stands for one quote, and commas and line breaks are part of the value.
	/// Unquoted values are trimmed and empty lines are skipped.
	/// </summary>
	public class CsvReader : IDisposable
	{
		private TextReader mReader;
		private bool mHasHeaders;
		private bool mHeadersRead;
		private Dictionary<string, int> mHeaders = new Dictionary<string, int>();
		private List<string> mRecord;

		public CsvReader(TextReader reader, bool hasHeaders)
		{
			if (reader == null)
				throw new ArgumentNullException("reader");
			mReader = reader;
			mHasHeaders = hasHeaders;
		}

		/// <summary>
		/// The value of the named column in the current record.
		/// </summary>
		public string this[string field]
		{
			get
			{
				if (mRecord == null)
					throw new InvalidOperationException("No record has been read.");
				int index;
				if (!mHeaders.TryGetValue(field, out index))
					throw new ArgumentException("No column is named '" + field + "'.", "field");
				return mRecord[index];
			}
		}

		/// <summary>
		/// Moves to the next record, reading the header row first. Returns false at the end.
		/// </summary>
		public bool ReadNextRecord()
		{
			if (!mHeadersRead)
			{
				mHeadersRead = true;
				if (mHasHeaders)
				{
					List<string> names = ReadRecord();
					if (names == null)
						return false;
					for (int i = 0; i < names.Count; i++)
						mHeaders.Add(names[i], i);
				}
			}
			mRecord = ReadRecord();
			if (mRecord == null)
				return false;
			if (mHasHeaders && mRecord.Count != mHeaders.Count)
				throw new InvalidDataException("A record has " + mRecord.Count + " fields but the header has " + mHeaders.Count + ".");
			return true;
		}

		public void Dispose()
		{
			if (mReader != null)
			{
				mReader.Dispose();
				mReader = null;
			}
		}

		private List<string> ReadRecord()
		{
			int next;
			while ((next = mReader.Peek()) == '\r' || next == '\n')
				mReader.Read();
			if (next < 0)
				return null;

			List<string> fields = new List<string>();
			bool last;
			do
				fields.Add(ReadField(out last));
			while (!last);
			return fields;
		}

		// Reads one field and the comma or line break after it; last tells whether the record ends.
		private string ReadField(out bool last)
		{
			StringBuilder value = new StringBuilder();
			int c = mReader.Read();
			while (c == ' ' || c == '\t')
				c = mReader.Read();

			bool quoted = c == '"';
			if (quoted)
			{
				while (true)
				{
					c = mReader.Read();
					if (c < 0)
						throw new InvalidDataException("A quoted field is not closed.");
					if (c == '"')
					{
						if (mReader.Peek() != '"')
							break;
						mReader.Read();
					}
					value.Append((char)c);
				}
				c = mReader.Read();
				while (c == ' ' || c == '\t')
					c = mReader.Read();
				if (c >= 0 && c != ',' && c != '\r' && c != '\n')
					throw new InvalidDataException("Text follows the closing quote of a field.");
			}
			else
			{
				while (c >= 0 && c != ',' && c != '\r' && c != '\n')
				{
					value.Append((char)c);
					c = mReader.Read();
				}
			}

			if (c == '\r' && mReader.Peek() == '\n')
				mReader.Read();
			last = c != ',';
			return quoted ? value.ToString() : value.ToString().Trim();
		}
	}
}
