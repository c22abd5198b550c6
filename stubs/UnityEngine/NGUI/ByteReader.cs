// Stands in for the NGUI toolkit: reads UTF-8 text lines and 'key = value' pairs from bytes.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class ByteReader
{
	byte[] mBuffer;
	int mOffset = 0;

	public ByteReader(byte[] bytes)
	{
		mBuffer = bytes;
		// A UTF-8 byte order mark is not part of the text.
		if (mBuffer != null && mBuffer.Length >= 3 && mBuffer[0] == 0xEF && mBuffer[1] == 0xBB && mBuffer[2] == 0xBF)
			mOffset = 3;
	}

	public ByteReader(TextAsset asset) : this(asset.bytes)
	{
	}

	/// <summary>
	/// The next line that is not empty, without its line break; null at the end. Leading control
	/// characters are skipped.
	/// </summary>
	public string ReadLine()
	{
		if (mBuffer == null) return null;
		int max = mBuffer.Length;

		while (mOffset < max && mBuffer[mOffset] < 32) ++mOffset;
		if (mOffset >= max) return null;

		int end = mOffset;
		while (end < max && mBuffer[end] != '\n' && mBuffer[end] != '\r') ++end;

		string line = Encoding.UTF8.GetString(mBuffer, mOffset, end - mOffset);
		mOffset = end;
		return line;
	}

	/// <summary>
	/// Reads the rest as 'key = value' lines: both sides trimmed, "\n" in a value made a line break;
	/// lines starting with // and lines without '=' are skipped, and a later key wins.
	/// </summary>
	public Dictionary<string, string> ReadDictionary()
	{
		Dictionary<string, string> dict = new Dictionary<string, string>();
		char[] separator = new char[] { '=' };

		for (string line = ReadLine(); line != null; line = ReadLine())
		{
			if (line.StartsWith("//")) continue;

			string[] split = line.Split(separator, 2, System.StringSplitOptions.RemoveEmptyEntries);
			if (split.Length == 2)
			{
				string key = split[0].Trim();
				string val = split[1].Trim().Replace("\\n", "\n");
				dict[key] = val;
			}
		}
		return dict;
	}
}
