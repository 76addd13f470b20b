using System;
using System.Text.RegularExpressions;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Runtime.InteropServices;

namespace WaohSpacer
{
	/// <summary>
	/// テキスト入力ボックス
	/// </summary>
	public class EditBox : TextBox
	{
		// スクロール位置の復元に利用 メッセージの値は Win32 APIの winuser.h より。
		private const int EM_GETFIRSTVISIBLELINE = 0xCE;
		/// <summary>
		/// Sent as plain ints through the ANSI SendMessage import below.
		/// </summary>
		private const int EM_SCROLL = 0xB5;
		private const int EM_LINESCROLL = 0xB6;
		// FormatText 内で Text を書き換えると FormatText が再帰的に呼ばれるので
		// 呼び出しの深さを数え、最初の呼び出しでだけカーソル位置を保存・復元する
		private int runningFormatTextMethod = 0;
		// 最後に入力した文字を保持する
		// 文字入力中にカーソル位置を修正すると入力先が変になるので
		// 数字の直後にスペースが入った時だけスペースの前にカーソルを移動させる
		private char lastInputCharacter;
		// 文字列修正後にカーソル位置を修正
		private int cursorLoc = 0;
		// フォーマット一時停止
		private bool formattingSuspended = false;
		// スクロールバーの位置
		private int scrollLocV = 0;

		/// <summary>
		/// 指定したメッセージをウィンドウに送ります Win32 API
		/// </summary>
		[DllImport("user32.dll", EntryPoint = "SendMessageA")]
		private static extern int SendMessage(
			int hWnd,				// ハンドル
			int msg,				// メッセージ
			int wParam,				// メッセージパラメタ
			int lParam				// メッセージパラメタ
		);

		/// <summary>
		/// スペーシングの有効/無効化
		/// </summary>
		public bool SpacingEnabled
		{
			set;
			get;
		}

		/// <summary>
		/// これとafterは対になる。投げる正規表現とそれに対応した置き換え文字列。
		/// InitializeRegexで登録する。
		/// 添字は同じ正規表現と置き換え文字列が同時に登録されると信じている。
		/// </summary>
		private List<Regex> regex = new List<Regex>();
		private List<string> after = new List<string>();
		/// <summary>
		/// 文字列置き換えにより生じる現在位置の補正数
		/// </summary>
		private List<int> diff = new List<int>();

		/// <summary>
		/// EditBoxのコンストラクタ
		/// </summary>
		public EditBox()
		{
			Multiline = true;
			ScrollBars = ScrollBars.Both;
			Font = new Font("ＭＳ ゴシック", 12);
			WordWrap = true;
			SpacingEnabled = true;
			// regex, after and diff are read by one shared index, so they must be filled together
			// in the same order.
			InitializeRegex();
		}

		/// <summary>
		/// キー入力時（後始末）
		/// </summary>
		protected override void OnKeyDown(KeyEventArgs e)
		{
			base.OnKeyDown(e);

			// 1文字削除したときにFormatTextが起動されると戻れないので
			// DeleteキーとBackSpaceキーでは FormatText を動かさない
			if (e.KeyCode == System.Windows.Forms.Keys.Delete
				|| e.KeyCode == System.Windows.Forms.Keys.Back)
			{
				// Skips formatting only for the next TextChanged; OnTextChanged clears the flag
				// again.
				formattingSuspended = true;
			}
		}
		/// <summary>
		/// キー入力時（前始末）
		/// </summary>
		protected override void OnKeyPress(KeyPressEventArgs e)
		{
			base.OnKeyPress(e);
			// Read by FormatText to decide whether the caret may move back before a space.
			lastInputCharacter = e.KeyChar;
		}

		/// <summary>
		/// テキストが変更されたときに呼ばれるイベント
		/// </summary>
		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged(e);

			if (!SpacingEnabled)
			{
				return;
			}

			// フォーマット一時停止判定
			if (formattingSuspended)
			{
				formattingSuspended = false;
				return;
			}

			// テキストのフォーマット
			FormatText();
		}

		/// <summary>
		/// テキストのフォーマット
		/// </summary>
		private void FormatText()
		{
			// 呼び出しの深さを記録し、最初の呼び出しでのみ状態を保存
			runningFormatTextMethod += 1;
			// Assigning Text below re-enters FormatText through OnTextChanged, so only the
			// outermost call saves the caret and scroll and restores them.
			if (runningFormatTextMethod == 1) {
				this.SuspendLayout();
				cursorLoc = this.SelectionStart;
				// スクロールする場合は、元の状態に戻す。
				scrollLocV = SendMessage(this.Handle.ToInt32(), EM_GETFIRSTVISIBLELINE, 0, 0);
			}

			// Each match inserts diff[i] characters, so the saved caret moves by diff[i] times the
			// match count; two matches with diff 1 shift it by 2.
			int i = 0, count = 0;
			for (i = 0; i < regex.Count; i++)
			{
				// マッチ回数を記録
				count = regex[i].Matches(this.Text).Count;
				// マッチ回数分　置き換え後位置補正値　を現在位置補正値に足す
				cursorLoc += diff[i] * count;
				// 文字列置き換え
				this.Text = regex[i].Replace(this.Text, after[i]);
			}

			// 1回目の終了前に現在位置を修正
			if (runningFormatTextMethod == 1) {
				try
				{
					// A caret at 0 means Text was reassigned and the view reset to the top, so
					// scrolling down scrollLocV lines brings back the saved first visible line.
					if (this.SelectionStart == 0)
					{
						// カレットが 0 場合はスクロール位置の復元メッセージを送る
						SendMessage(this.Handle.ToInt32(), EM_LINESCROLL, 0, scrollLocV);	// SendMessage API
					}
					this.SelectionStart = cursorLoc;
					// Puts the caret before an inserted space unless the user typed that space.
					if (cursorLoc > 0 && this.Text[cursorLoc - 1] == ' ' && lastInputCharacter != ' ')
					{
						this.SelectionStart -= 1;
					}
					this.ScrollToCaret();
					this.ResumeLayout();
				}
				catch (Exception e)
				{
					// 例外が起きた場合はクラッシュさせずにメッセージを表示する
					MessageBox.Show("Error: " + e.Message);
					// 例外が発生した場合は末尾を追いかける
					this.SelectionStart = this.TextLength;
				}
			}

			// このメソッドの実行件数を1つ下げる
			runningFormatTextMethod -= 1;
		}

		/// <summary>
		/// 正規表現を登録するメソッド
		/// </summary>
		private void InitializeRegex() {
			// \p{IsHiragana}	: 平仮名
			// \p{IsKatakana}	: 片仮名
			// \p{IsCJKUnifiedIdeographs}	: 漢字

			// ここから正規表現
			// 1個目：平仮名・片仮名・漢字
			// 2個目：0-9・英字・ラテン文字（×÷を除く）・開き括弧
			regex.Add(new Regex(@"([\p{IsHiragana}\p{IsKatakana}\p{IsCJKUnifiedIdeographs}]+)" +
				@"([0-9A-Za-z\u00C0-\u00FE\(\[\{-[\u00D7\u00F7]]+)"));
			after.Add(@"$1 $2");
			// "$1 $2" adds exactly one space per match, so the caret correction is 1.
			diff.Add(1);

			// 1個目：0-9・英字・ラテン文字（×÷を除く）・句読点・閉じ括弧
			// 2個目：平仮名・片仮名・漢字
			regex.Add(new Regex(@"([0-9A-Za-z\u00C0-\u00FE\.,:;!\?\)\]\}-[\u00D7\u00F7]]+)" +
				@"([\p{IsHiragana}\p{IsKatakana}\p{IsCJKUnifiedIdeographs}]+)"));
			after.Add(@"$1 $2");
			diff.Add(1);
			// ここまで
		}
	}
}
