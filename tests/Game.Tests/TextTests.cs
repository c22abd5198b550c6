using System.Reflection;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
	// The English texts that the game loads at its start, read back through the game's own lookups.
	[Collection("Game")]
	public class TextTests
	{
		readonly GameFixture game;

		public TextTests(GameFixture game)
		{
			this.game = game;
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

		// With no text in the language, a product is named by its table's name, not its id; and tips are kept by id,
		// so two tips with the same title are both kept.
		[Fact]
		public void TablesFallBackToTheirNamesAndKeepTipsByID()
		{
			game.LoadMetadata();
			Assert.Equal("Five Medical Kits", Mode.meta.productTypes["heal-kit-5"].name);

			JsonCollection<string, JsonGameTip> tips = new JsonCollection<string, JsonGameTip>();
			tips.FromString("id,title,sprite,text,disabled\n1,Tip,tip_collect,One.,0\n2,Tip,tip_heal,Two.,0\n", JsonGameTip.Parse, JsonGameTip.GetID);
			Assert.Equal(new[] { "1", "2" }, tips.Keys);
		}
	}
}
