using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The English texts that the game loads at its start, read back through the game's own lookups.
	[Collection("Game")]
	public class TextTests
	{
		public TextTests(GameFixture game)
		{
		}

		// A ladder chat line, a customer-support and an invalid-name message give English text, not the key.
		[Fact]
		public void KeysTheCodeAsksForGiveEnglishText()
		{
			// The language set-up of _Main.StartProc.
			_Main main = new GameObject("Main").AddComponent<_Main>();
			typeof(_Main).GetMethod("InitLocalizationLanguage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(main, null);

			string chat = TextTable.ladderNPCChat.getText();
			Assert.True(LangConf.Has(chat), chat);
			Assert.NotEqual(chat, LangConf.GetText(chat));
			Assert.Equal("Your question was sent to customer support.", LangConf.GetText("text_cs_sent"));
			Assert.Equal("The name has a word that cannot be used.", LangConf.GetText("text_name_invalid_word"));
		}
	}
}
