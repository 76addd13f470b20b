/*
 * Drives MainForm end to end through its menus, its edit box and its public properties. Each test
 * opens a fresh form with Ui.Start and closes it at the end. Menu items are reached by fixed
 * position (File, Edit, Format, Help, then their children), so reordering a menu shifts these
 * indices. A click that opens a modal dialog is preceded by Ui.WhenDialogOpens, whose timer acts
 * on the dialog while PerformClick blocks. The settings tests read config.ini from the folder that
 * Ui.Start made current.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;

namespace WaohSpacer.Tests
{
	/// <summary>
	/// 機能ごとのテスト（MainForm から操作する）
	/// </summary>
	public class MainFormTests
	{
		[Fact]
		public void Start_ShowsTitleIconMenusAndDefaultSettings()
		{
			var form = Ui.Start();

			Assert.Equal("和欧スペーサー 1.0", form.Text);
			Assert.Equal(48, new Icon(form.Icon, 48, 48).Width);
			Assert.Equal(new[] { "ファイル(&F)", "編集(&E)", "書式(&O)", "ヘルプ(&H)" },
				form.Menu.MenuItems.Cast<MenuItem>().Select(m => m.Text));
			// config.ini が無いときの既定値
			AssertSettings(form, new Rectangle(40, 60, 640, 480), true, 12f);
			form.Close();
		}

		/// <summary>
		/// ウィンドウの位置・大きさ、スペーシングと折り返し、フォントサイズを確かめます。
		/// </summary>
		private static void AssertSettings(MainForm form, Rectangle bounds, bool switches, float fontSize)
		{
			Assert.Equal(bounds, form.Bounds);
			// One flag covers both SpacingEnabled and WordWrap, so callers can only check both on
			// or both off.
			Assert.Equal(switches, form.SpacingEnabled);
			Assert.Equal(switches, form.WordWrap);
			Assert.Equal(fontSize, form.Font.Size);
		}

		[Fact]
		public void Typing_PutsSpaceBetweenJapaneseAndAlphanumerics()
		{
			var form = Ui.Start();
			var box = Ui.EditBox(form);

			Ui.Type(box, "日本語abcかな");

			// Typed one char at a time, abc gains a space on each side, and the caret ends at
			// TextLength: 3 + 1 + 3 + 1 + 2 = 10.
			Assert.Equal("日本語 abc かな", box.Text);
			Assert.Equal(box.TextLength, box.SelectionStart);
			form.Close();
		}

		[Fact]
		public void EditMenu_EnablesItemsOnPopupAndEdits()
		{
			var form = Ui.Start();
			var box = Ui.EditBox(form);
			var edit = form.Menu.MenuItems[1];
			// Edit items are taken by index, so adding or moving an Edit menu item changes which
			// item each variable holds.
			MenuItem undo = edit.MenuItems[0], cut = edit.MenuItems[2], copy = edit.MenuItems[3],
				paste = edit.MenuItems[4], delete = edit.MenuItems[5], selectAll = edit.MenuItems[7];
			Ui.Type(box, "abc");
			// 選択が無いときの Delete キーは削除のショートカットに取られずテキストボックスに届く
			var deleteKey = Message.Create(box.Handle, 0x100, (System.IntPtr)Keys.Delete, System.IntPtr.Zero);
			Assert.False(box.PreProcessMessage(ref deleteKey));

			// Enabled is read only after raising Popup, since item states are set there; with no
			// selection, cut, copy and delete stay disabled.
			Ui.Popup(edit);
			Assert.False(cut.Enabled || copy.Enabled || delete.Enabled);
			selectAll.PerformClick();
			Ui.Popup(edit);
			Assert.True(cut.Enabled && copy.Enabled && delete.Enabled);

			copy.PerformClick();
			// abc was copied before it was deleted, so the clipboard still holds it for the paste
			// below.
			delete.PerformClick();
			Assert.Equal("", box.Text);
			Ui.Type(box, "日本");
			Ui.Popup(edit);
			Assert.True(paste.Enabled);
			// Pasting abc after 日本 goes through the same spacing as typing, so a space appears
			// between them.
			paste.PerformClick();
			Assert.Equal("日本 abc", box.Text);

			selectAll.PerformClick();
			cut.PerformClick();
			Assert.Equal("", box.Text);
			// The cut replaces the earlier abc on the clipboard with the whole text.
			Assert.Equal("日本 abc", Clipboard.GetText());
			Ui.Popup(edit);
			Assert.True(undo.Enabled);
			// Undo brings back the text removed by the cut.
			undo.PerformClick();
			Assert.Equal("日本 abc", box.Text);
			form.Close();
		}

		[Fact]
		public void FormatMenu_SwitchesSpacingAndWrapAndChoosesFont()
		{
			var form = Ui.Start();
			var box = Ui.EditBox(form);
			var format = form.Menu.MenuItems[2];
			MenuItem spacing = format.MenuItems[0], wrap = format.MenuItems[1], font = format.MenuItems[2];

			// Spacing and wrap start on, so one click each turns them off, and the check marks
			// follow.
			spacing.PerformClick();
			Ui.Type(box, "日本abc");
			Assert.Equal("日本abc", box.Text);
			Assert.False(spacing.Checked);
			wrap.PerformClick();
			Assert.False(box.WordWrap);
			Assert.False(wrap.Checked);

			// フォントダイアログでサイズ 16 を選んで OK
			Ui.WhenDialogOpens(dialog =>
			{
				// The size list is taken to be the first ListBox in the font dialog that has an
				// item 16.
				var sizes = Ui.All(dialog).OfType<ListBox>().First(l => l.Items.Cast<object>().Any(i => i.ToString() == "16"));
				sizes.SelectedIndex = sizes.Items.Cast<object>().ToList().FindIndex(i => i.ToString() == "16");
				Ui.All(dialog).OfType<Button>().First(b => b.Text == "OK").PerformClick();
			});
			// PerformClick blocks while the font dialog is modal; meanwhile the timer set up above
			// picks size 16 and presses OK.
			font.PerformClick();
			Assert.Equal(16f, box.Font.Size);
			form.Close();
		}

		[Fact]
		public void Settings_AreSavedOnCloseAndRestoredOnNextStart()
		{
			var folder = Ui.NewFolder();
			var form = Ui.Start(folder);
			form.Bounds = new Rectangle(100, 120, 700, 500);
			form.SpacingEnabled = false;
			form.WordWrap = false;
			form.Font = new Font(form.Font.FontFamily, 16);
			form.Close();

			var ini = File.ReadAllText(Path.Combine(folder, "config.ini"));
			Assert.StartsWith("[Main]", ini);
			// Only the presence of each key=value is checked, not order; FontFamily= checks the
			// key without its value.
			foreach (var key in new[] { "Top=120", "Left=100", "Width=700", "Height=500", "Spacing=0", "Wrap=0", "FontSize=16", "FontFamily=" })
			{
				Assert.Contains(key, ini);
			}
			// A second start from the same folder must read back what Close wrote.
			form = Ui.Start(folder);
			AssertSettings(form, new Rectangle(100, 120, 700, 500), false, 16f);
			form.Close();
		}

		[Fact]
		public void ViewHelp_OpensChmBesideProgramOrShowsError()
		{
			// ビルドでプログラムの横にコピーされている
			Assert.True(File.Exists(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "waohspacer.chm")));
			var form = Ui.Start();
			var viewHelp = form.Menu.MenuItems[3].MenuItems[0];
			string caption = null;

			// Mono では文書を開けないので、エラーメッセージが出る
			Ui.WhenDialogOpens(dialog => caption = dialog.Text);
			// The timer records the caption of the first modal dialog the click opens.
			viewHelp.PerformClick();

			Assert.Equal(Shortcut.F1, viewHelp.Shortcut);
			Assert.Equal("エラー", caption);
			form.Close();
		}

		[Fact]
		public void About_ShowsIconNameVersionCopyrightAndLink()
		{
			var form = Ui.Start();
			string[] texts = null;
			Size pictureSize = Size.Empty;
			DialogResult result = DialogResult.None;

			Ui.WhenDialogOpens(dialog =>
			{
				// Gathers Text from every descendant control, so labels and links are matched as
				// whole strings.
				texts = Ui.All(dialog).Select(c => c.Text).ToArray();
				pictureSize = Ui.All(dialog).OfType<PictureBox>().Single().Image.Size;
				((Button)dialog.AcceptButton).PerformClick();
				// DialogResult is read after the accept button is clicked, so it reflects that
				// button.
				result = dialog.DialogResult;
			});
			form.Menu.MenuItems[3].MenuItems[1].PerformClick();

			Assert.Contains("和欧スペーサー 1.0.0", texts);
			Assert.Contains("Copyright (c) 2012 dalsavan", texts);
			Assert.Contains("http://www.evnetro.example/", texts);
			Assert.Equal(new Size(48, 48), pictureSize);
			Assert.Equal(DialogResult.OK, result);
			form.Close();
		}

		[Fact]
		public void Exit_ClosesWindowAndSavesSettings()
		{
			var folder = Ui.NewFolder();
			var form = Ui.Start(folder);

			form.Menu.MenuItems[0].MenuItems[0].PerformClick();

			// The File menu's first item hides the form and still writes config.ini.
			Assert.False(form.Visible);
			Assert.True(File.Exists(Path.Combine(folder, "config.ini")));
		}
	}
}
