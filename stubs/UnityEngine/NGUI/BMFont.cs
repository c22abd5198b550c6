// Stands in for the NGUI toolkit: the glyph table of a bitmap font.
using System.Collections.Generic;

public class BMFont
{
	Dictionary<int, BMGlyph> mDict = new Dictionary<int, BMGlyph>();

	/// <summary>
	/// The glyph for a character code, or null when the font has none.
	/// </summary>
	public BMGlyph GetGlyph(int index)
	{
		BMGlyph glyph;
		return mDict.TryGetValue(index, out glyph) ? glyph : null;
	}

	/// <summary>
	/// The glyph for a character code, added when the font has none yet.
	/// </summary>
	public BMGlyph GetGlyph(int index, bool createIfMissing)
	{
		BMGlyph glyph = GetGlyph(index);
		if (glyph == null && createIfMissing)
		{
			glyph = new BMGlyph();
			glyph.index = index;
			mDict[index] = glyph;
		}
		return glyph;
	}
}

public class BMGlyph
{
	public int index;
}
