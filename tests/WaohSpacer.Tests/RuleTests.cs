/*
 * Checks EditBox spacing rules on a standalone box, and how MainForm reads a partial config.ini.
 * Assigning Text applies the same spacing as typing, so table cases are run by assignment. Key
 * tests go through Ui.Type and Ui.Press, which call protected handlers by reflection.
 */
using System.IO;
using System.Windows.Forms;
using Xunit;

namespace WaohSpacer.Tests
{
	/// <summary>
	/// スペーシングと設定の規則のテスト
	/// </summary>
	public class RuleTests
	{
		[Fact]
		public void Spacing_GoesBetweenJapaneseAndAlphanumericsOnly()
		{
			var box = new EditBox();
			var cases = new[,]
			{
				// 平仮名・片仮名・漢字と英数字・ラテン文字の間（前後とも）
				{ "ひらがなabc", "ひらがな abc" }, { "カタカナ123", "カタカナ 123" }, { "漢字Été", "漢字 Été" },
				{ "abcひらがな", "abc ひらがな" }, { "9月", "9 月" },
				// 開き括弧は後ろ、句読点・閉じ括弧は前の英数字側
				{ "日本(a", "日本 (a" }, { "a.あ", "a. あ" }, { "x)あ", "x) あ" },
				// ×÷ は英数字扱いしない。同じ種類の文字の中と、既にあるスペースはそのまま
				{ "3×あ", "3×あ" }, { "abc def", "abc def" }, { "ひらカタ漢字", "ひらカタ漢字" }, { "あ a", "あ a" },
			};
			// GetLength(0) is the number of input and expected pairs.
			for (int i = 0; i < cases.GetLength(0); i++)
			{
				box.Text = cases[i, 0];
				Assert.Equal(cases[i, 1], box.Text);
			}
			box.SpacingEnabled = false;
			box.Text = "あa";
			Assert.Equal("あa", box.Text);
		}

		[Fact]
		public void Cursor_StaysBeforeSpaceInsertedAfterIt()
		{
			// Caret at 1 sits between あ and い; typing a gives あ a い with the caret at 3, after a
			// and before the space added on its right.
			var box = new EditBox { Text = "あい", SelectionStart = 1 };

			Ui.Type(box, "a");

			Assert.Equal("あ a い", box.Text);
			Assert.Equal(3, box.SelectionStart);
		}

		[Fact]
		public void DeleteAndBackspace_DoNotPutRemovedSpaceBack()
		{
			var box = new EditBox();
			foreach (var key in new[] { Keys.Back, Keys.Delete })
			{
				box.Text = "あ a";
				// After Back or Delete, removing the space at index 1 must not be followed by
				// respacing, so あa remains.
				Ui.Press(box, key);
				box.Select(1, 1);
				box.SelectedText = "";
				Assert.Equal("あa", box.Text);
			}
			// 次の入力からはまたスペースを入れる
			box.SelectionStart = 2;
			// Caret at 2 is after a; typing い gives あaい, and spacing fills both gaps.
			Ui.Type(box, "い");
			Assert.Equal("あ a い", box.Text);
		}

		[Fact]
		public void Settings_UseDefaultForKeyAbsentFromConfigIni()
		{
			var folder = Ui.NewFolder();
			File.WriteAllText(Path.Combine(folder, "config.ini"), "[Main]\r\nSpacing=0\r\nWidth=700\r\n");

			var form = Ui.Start(folder);

			Assert.False(form.SpacingEnabled);
			Assert.Equal(700, form.Width);
			// Wrap and Height are absent from the file, so they fall back to their defaults, on
			// and 480.
			Assert.True(form.WordWrap);
			Assert.Equal(480, form.Height);
			form.Close();
		}
	}
}
