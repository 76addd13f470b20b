/*
 * Main window that hosts one EditBox filling the client area, with File, Edit, Format and Help
 * menus that act on it. Settings are loaded from config.ini on Load and written back on
 * FormClosing through IniFile. IniFile works through the SpacingEnabled, WordWrap and Font
 * properties, which forward to the edit box. The first two also update their Format menu check
 * marks. Which Edit menu items are enabled is recomputed each time the menu opens, and the Delete
 * item is also updated on every key press.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Reflection;

namespace WaohSpacer
{
	/// <summary>
	/// メインウィンドウ
	/// </summary>
	class MainForm : Form
	{
		private EditBox editBox;
		private IniFile iniFile;

		/// <summary>
		/// MainFormのインスタンスを初期化します。
		/// </summary>
		public MainForm()
		{
			SuspendLayout();
			// InitializeForm must run first. InitializeMenu reads SpacingEnabled and WordWrap, and
			// both read editBox.
			InitializeForm();
			InitializeMenu();
			ResumeLayout();

			/* Windowイベントの登録 */
			Load += MainForm_Load;
			FormClosing += MainForm_FormClosing;
		}

		/// <summary>
		/// ウィンドウが開かれたイベント
		/// </summary>
		private void MainForm_Load(object sender, EventArgs e)
		{
			//INIファイルの読み込みを開始
			iniFile = new IniFile("config.ini", this);
			// Runs after the constructor, once the menus exist, since LoadIni's setters also set
			// menu check marks. The stored bounds replace the 640x480 size set in InitializeForm.
			iniFile.LoadIni();
		}
		/// <summary>
		/// ウィンドウが閉じられたイベント
		/// </summary>
		private void MainForm_FormClosing(object sender, FormClosingEventArgs e)
		{
			// INIファイルの保存
			iniFile.SaveIni();
		}
		/// <summary>
		/// ショートカットキーの処理
		/// </summary>
		protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
		{
			// 選択が無いときは削除(&D)のショートカットが Delete キーを奪わないようにする
			miDelete.Enabled = editBox.SelectionLength > 0;
			// Runs for every key before menu shortcuts are matched. So miDelete's state matches
			// the selection at the moment Del is pressed, not when the Edit menu was last opened.
			return base.ProcessCmdKey(ref msg, keyData);
		}

		/// <summary>
		/// フォームの初期化
		/// </summary>
		void InitializeForm()
		{
			// メインのテキストボックス
			editBox = new EditBox
			{
				Dock = DockStyle.Fill
			};
			Controls.AddRange(new Control[] { editBox });

			// バージョン情報をタイトルバーに表示
			var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
			var versionString = version.Major + "." + version.Minor;
			Text = "和欧スペーサー " + versionString;
			// ウィンドウサイズ
			Size = new Size(640, 480);
			// ウィンドウアイコン
			Icon = Properties.Resources.ProgramIcon;
		}

		#region dispose

		/// <summary>
		/// メインのコンテナ
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// アプリケーションの切断時に、使用されているリソースをクリーンアップして、削除します。
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			// Disposes the container only on an explicit Dispose call, not from a finalizer, then
			// lets Form release the rest.
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}


		#endregion

		public bool SpacingEnabled
		{
			get
			{
				return editBox.SpacingEnabled;
			}
			set
			{
				editBox.SpacingEnabled = value;
				// Keeps the Format menu check mark in step with the edit box, whether the change
				// comes from a menu click or from LoadIni.
				miSpacing.Checked = value;
			}
		}

		public bool WordWrap
		{
			set
			{
				miWrap.Checked = value;
				editBox.WordWrap = value;
			}
			get
			{
				return editBox.WordWrap;
			}
		}
		/// <summary>
		/// Hides Form.Font for code holding a MainForm reference, such as IniFile and the font
		/// dialog handler. Reading or setting it touches only the edit box's font, and the window
		/// and menus keep their own.
		/// </summary>
		public Font Font
		{
			get
			{
				return editBox.Font;
			}
			set
			{
				editBox.Font = value;
			}
		}

		/// <summary>
		/// メインメニューの初期化
		/// </summary>
		private void InitializeMenu()
		{
			// ファイルメニューの項目
			miExit = new MenuItem("終了(&X)");
			miExit.Click += (object sender, EventArgs eventArgs) =>
			{
				Close();
			};
			miFile = new MenuItem("ファイル(&F)");
			miFile.MenuItems.AddRange(new MenuItem[] { miExit });

			// 編集メニューの項目
			miUndo = new MenuItem("元に戻す(&U)");
			miUndo.Click += (object sender, EventArgs eventArgs) =>
			{
				editBox.Undo();
			};
			miUndo.Shortcut = Shortcut.CtrlZ;
			miCut = new MenuItem("切り取り(&T)");
			miCut.Click += (object sender, EventArgs eventArgs) =>
			{
				editBox.Cut();
			};
			miCut.Shortcut = Shortcut.CtrlX;
			miCopy = new MenuItem("コピー(&C)");
			miCopy.Click += (object sender, EventArgs eventArgs) =>
			{
				editBox.Copy();
			};
			miCopy.Shortcut = Shortcut.CtrlC;
			miPaste = new MenuItem("貼り付け(&P)");
			miPaste.Click += (object sender, EventArgs eventArgs) =>
			{
				int caretLocation = editBox.SelectionStart;
				// Removes the selection with a Text assignment, which raises TextChanged and so
				// can start EditBox reformatting. The assignment also moves the caret, so the next
				// line puts it back.
				editBox.Text = editBox.Text.Remove(caretLocation, editBox.SelectionLength);
				editBox.SelectionStart = caretLocation;
				// Pastes at the restored caret, so pasted text replaces what was selected.
				editBox.Paste();
				editBox.ScrollToCaret();
			};
			miPaste.Shortcut = Shortcut.CtrlV;
			miDelete = new MenuItem("削除(&D)");
			miDelete.Click += (object sender, EventArgs eventArgs) =>
			{
				int caretLocation = editBox.SelectionStart;
				// Same removal as Paste, without inserting anything. For example, a caret at 3
				// with 2 characters selected drops the characters at 3 and 4 and leaves the caret
				// at 3.
				editBox.Text = editBox.Text.Remove(caretLocation, editBox.SelectionLength);
				editBox.SelectionStart = caretLocation;
				editBox.ScrollToCaret();
			};
			miDelete.Shortcut = Shortcut.Del;
			miSelectAll = new MenuItem("全て選択(&A)");
			miSelectAll.Click += (object sender, EventArgs eventArgs) =>
			{
				editBox.SelectAll();
			};
			miSelectAll.Shortcut = Shortcut.CtrlA;
			miEdit = new MenuItem("編集(&E)");
			miEdit.MenuItems.AddRange(new MenuItem[]{
				miUndo, new MenuItem("-"),
				miCut, miCopy, miPaste, miDelete, new MenuItem("-"), miSelectAll
			});
			//編集メニューが開かれたときの項目の有効状況の修正
			miEdit.Popup += (object sender, EventArgs eventArgs) =>
			{
				// Refreshed each time the Edit menu opens: Cut, Copy and Delete need a selection,
				// and Paste needs text on the clipboard.
				miUndo.Enabled = editBox.CanUndo;
				miCut.Enabled = editBox.SelectionLength > 0;
				miCopy.Enabled = editBox.SelectionLength > 0;
				miPaste.Enabled = Clipboard.ContainsText();
				miDelete.Enabled = editBox.SelectionLength > 0;
			};

			// 書式メニューの項目
			miSpacing = new MenuItem("スペーシング(&S)");
			// Reads the edit box's default, true from the EditBox constructor, because stored
			// settings are not applied until Load.
			miSpacing.Checked = SpacingEnabled;
			miSpacing.Click += (object sender, EventArgs eventArgs) =>
			{
				SpacingEnabled = !SpacingEnabled;
			};
			miWrap = new MenuItem("折り返し(&W)");
			miWrap.Checked = WordWrap;
			miWrap.Click += (object sender, EventArgs eventArgs) =>
			{
				WordWrap = !WordWrap;
			};
			miFont = new MenuItem("フォント(&F)...");
			miFont.Click += (object sender, EventArgs eventArgs) =>
			{
				// Keeps the current font so the catch block can restore it if showing the dialog
				// or applying the chosen font throws.
				Font oldFont = Font;
				var dialog = new FontDialog();
				dialog.Font = Font;
				dialog.AllowVerticalFonts = false;	// 日本語の縦書きフォントは表示できない
				try
				{
					if (dialog.ShowDialog() == DialogResult.OK) {
						Font = dialog.Font;
					}
				}
				catch (Exception e)
				{
					var message = "エラーが発生しました: " + e.Message;
					MessageBox.Show(message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
					Font = oldFont;
				}
			};
			miFormat = new MenuItem("書式(&O)");
			miFormat.MenuItems.AddRange(new MenuItem[] { miSpacing, miWrap, miFont });

			// ヘルプメニューの項目
			miViewHelp = new MenuItem("ヘルプの表示(&V)...");
			miViewHelp.Click += (object sender, EventArgs eventArgs) =>
			{
				try
				{
					// 別プロセスでヘルプファイルを開く
					System.Diagnostics.Process.Start("waohspacer.chm");
				}
				catch (Exception e)
				{
					// A failure to launch the help file is shown in a message box instead of
					// escaping the click handler.
					MessageBox.Show(e.Message, "エラー", MessageBoxButtons.OK, MessageBoxIcon.Error);
				}
			};
			miViewHelp.Shortcut = Shortcut.F1;
			miAbout = new MenuItem("バージョン情報(&A)...");
			miAbout.Click += (object sender, EventArgs eventArgs) =>
			{
				// A new dialog is created on each click and shown modally with no owner passed.
				var dialog = new AboutDialog();
				dialog.ShowDialog();
			};
			miHelp = new MenuItem("ヘルプ(&H)");
			miHelp.MenuItems.AddRange(new MenuItem[] { miViewHelp, miAbout });

			// 上記のメニューをmainMenuに追加
			mainMenu = new MainMenu();
			mainMenu.MenuItems.AddRange(new MenuItem[] { miFile, miEdit, miFormat, miHelp });

			// フォームにメニューを追加
			Menu = mainMenu;
		}

		#region MainMenu
		private MenuItem miExit;
		private MenuItem miFile;
		private MenuItem miUndo;
		private MenuItem miCut;
		private MenuItem miCopy;
		private MenuItem miPaste;
		private MenuItem miDelete;
		private MenuItem miSelectAll;
		private MenuItem miEdit;
		private MenuItem miSpacing;
		private MenuItem miWrap;
		private MenuItem miFont;
		private MenuItem miFormat;
		private MenuItem miViewHelp;
		private MenuItem miAbout;
		private MenuItem miHelp;
		private MainMenu mainMenu;
		#endregion
	}
}
