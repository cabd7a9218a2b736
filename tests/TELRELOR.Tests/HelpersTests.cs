/*
 * Covers shared helpers: tk2dTextMeshTranslation keeping a text mesh in the chosen language,
 * Storage keeping values across a restart, Utils number formatting, BookmarkPager paging and
 * AlphaHelper fades. Translated builds a text mesh with a key, as a scene would. The Game host
 * supplies the running engine for every test except the number formatting one.
 */
using System.Collections.Generic;
using SolvoTix;
using UnityEngine;
using Xunit;

namespace TELRELOR.Tests
{
	[Collection("engine")]
	public class HelpersTests
	{
		static tk2dTextMesh Translated(string key, string text)
		{
			var go = new GameObject(key);
			var mesh = go.AddComponent<tk2dTextMesh>();
			mesh.text = text;
			go.AddComponent<tk2dTextMeshTranslation>().key = key;
			return mesh;
		}

		[Fact]
		public void ATranslatedTextFollowsTheLanguageAndAMissingKeyKeepsItsText()
		{
			using (var game = new Game())
			{
				game.Run(1);
				var back = Translated("Base.Back", "");
				var missing = Translated("No.Such.Key", "as set");
				// The key is applied after a frame, replacing the empty text with the English
				// word.
				game.Run(0.1f);
				Assert.Equal("BACK", back.text);

				// What a flag in SettingsWindow does.
				CSingleton<CTranslation>.Instance.ChangeLanguage("cs");
				// Changing the language is expected to update live meshes at once, with no frame
				// in between, while a key missing from the table leaves the text as it was set.
				Assert.Equal("ZPĚT", back.text);
				Assert.Equal("as set", missing.text);
			}
		}

		[Fact]
		public void AStoredValueIsThereAfterARestart()
		{
			string folder;
			using (var game = new Game())
			{
				game.Run(1);
				// SettingsWindow keeps the chosen language so.
				Storage.SetString("Language", "cs");
				folder = game.DataFolder;
			}
			using (var game = new Game(folder))
			{
				// The second Game reads the stored "Language" when it starts, so the casino lock
				// text already appears in Czech.
				game.Run(2);
				Assert.Equal("cs", Storage.GetString("Language"));
				Assert.Equal("Odemkne se na úrovni 5.", game.Text("casinos1/lockText"));
			}
		}

		[Fact]
		public void NumbersAreGroupedSignedAndShortened()
		{
			Assert.Equal("1,234,567", Utils.GetNumber(1234567));
			Assert.Equal("+10,000", Utils.GetNumberWithSign(10000));
			Assert.Equal("-1,500", Utils.GetNumberWithSign(-1500));
			Assert.Equal("0", Utils.GetNumberWithSign(0));
			Assert.Equal("999", Utils.GetNumberOrBig(999, 1000));
			// Past the limit of 1000 the value is shortened and cut rather than rounded, so -1599
			// becomes -1.5K.
			Assert.Equal("-1.5K", Utils.GetNumberOrBig(-1599, 1000));
			Assert.Equal("12K", Utils.GetBigNumberText(12000));
			Assert.Equal("2.5M", Utils.GetBigNumberText(2500000));
			Assert.Equal("3B", Utils.GetBigNumberText(3000000000));
		}

		[Fact]
		public void APagerStepsAndWrapsBothWaysAndASinglePageStays()
		{
			using (new Game())
			{
				var pages = new List<int>();
				var pager = new GameObject("pager").AddComponent<BookmarkPager>();
				// As MyCardsWindow pages its cards, six on a page.
				pager.InitPager(14, 6, pages.Add);
				pager.GoToNext();
				pager.GoToNext();
				pager.GoToNext();
				pager.GoToPrevious();
				Assert.Equal(new[] { 0, 1, 2, 0, 2 }, pages);

				// As SettingsWindow with its one page.
				pager.InitPager(1, 1);
				pager.GoToNext();
				Assert.Equal(0, pager.GetActualPage());
				pager.GoToPrevious();
				Assert.Equal(0, pager.GetActualPage());
			}
		}

		[Fact]
		public void AlphaHelperFadesInAndOutAndCallsBack()
		{
			using (var game = new Game())
			{
				var menu = new GameObject("menu").AddComponent<AlphaHelper>();
				var sprite = new GameObject("face").AddComponent<tk2dSprite>();
				sprite.transform.SetParent(menu.transform, false);
				// The menu starts hidden; Show is expected to activate it at once and then fade
				// the child sprite's alpha up.
				menu.gameObject.SetActive(false);
				int shown = 0, showEnds = 0, hideEnds = 0;
				menu.OnShowDoneEvent += () => shown++;

				// As LevelSelectController shows and hides its profile menu.
				menu.Show(() => showEnds++);
				Assert.True(menu.gameObject.activeSelf);
				// After 0.1 s the alpha is between its ends; by 0.4 s the fade is done, both
				// callbacks have run once and Visible is true.
				game.Run(0.1f);
				Assert.InRange(sprite.color.a, 0.01f, 0.99f);
				game.Run(0.3f);
				Assert.Equal(1f, sprite.color.a);
				Assert.True(menu.Visible());
				Assert.Equal(1, shown);
				Assert.Equal(1, showEnds);

				menu.Hide(() => hideEnds++);
				game.Run(0.1f);
				// Hiding keeps the object active during the fade and only deactivates it at the
				// end.
				Assert.True(menu.gameObject.activeSelf);
				game.Run(0.3f);
				Assert.False(menu.gameObject.activeSelf);
				Assert.Equal(0f, sprite.color.a);
				Assert.Equal(1, hideEnds);
				Assert.False(menu.Visible());
			}
		}
	}
}
