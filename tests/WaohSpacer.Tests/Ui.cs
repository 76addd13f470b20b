/*
 * Opens MainForm in a working folder, simulates typing and key presses by calling protected
 * handlers through reflection, raises menu Popup events, and acts on modal dialogs from a timer.
 * Start changes the process-wide current directory, which is why parallel runs are turned off.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

// フォームと作業フォルダを共有するので並列に動かさない
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace WaohSpacer.Tests
{
	/// <summary>
	/// テストからの画面操作
	/// </summary>
	static class Ui
	{
		/// <summary>
		/// 作業フォルダ（既定は空の新しいフォルダ）でMainFormを開きます。
		/// </summary>
		public static MainForm Start(string folder = null)
		{
			// The settings tests look for config.ini in this folder, so the directory must be set
			// before the form is created.
			Directory.SetCurrentDirectory(folder ?? NewFolder());
			var form = new MainForm();
			form.Show();
			return form;
		}

		public static string NewFolder()
		{
			var folder = Path.Combine(Path.GetTempPath(), "waohspacer-" + Guid.NewGuid());
			Directory.CreateDirectory(folder);
			return folder;
		}

		public static EditBox EditBox(MainForm form)
		{
			return (EditBox)form.Controls[0];
		}

		/// <summary>
		/// キー入力と同じ順に KeyPress を起こしてから文字を挿入します。
		/// </summary>
		public static void Type(EditBox box, string text)
		{
			foreach (var c in text)
			{
				Call(box, "OnKeyPress", new KeyPressEventArgs(c));
				// Assigning SelectedText replaces any selection and leaves the caret after the
				// inserted char.
				box.SelectedText = c.ToString();
			}
		}

		public static void Press(EditBox box, Keys key)
		{
			Call(box, "OnKeyDown", new KeyEventArgs(key));
		}

		/// <summary>
		/// メニューが開かれたときの Popup イベントを起こします。
		/// </summary>
		public static void Popup(MenuItem menu)
		{
			Call(menu, "OnPopup", EventArgs.Empty);
		}

		private static void Call(object target, string method, EventArgs e)
		{
			// GetMethod with NonPublic and Instance also finds protected methods inherited from
			// Control and MenuItem; an unknown name makes Invoke throw NullReferenceException.
			target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(target, new object[] { e });
		}

		/// <summary>
		/// 次に開くモーダルダイアログに action を行い、開いたままなら閉じます。
		/// </summary>
		public static void WhenDialogOpens(Action<Form> action)
		{
			// This Windows Forms timer ticks on the UI thread through the modal dialog's message
			// loop, polling every 200 ms until a modal form is open.
			var timer = new Timer { Interval = 200 };
			timer.Tick += (sender, e) =>
			{
				var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
				if (dialog == null)
				{
					return;
				}
				// Stopping before the action keeps it from running again on later ticks.
				timer.Stop();
				action(dialog);
				if (dialog.Visible)
				{
					// Closing a dialog left open lets the blocked PerformClick return.
					dialog.Close();
				}
			};
			timer.Start();
		}

		/// <summary>
		/// フォームの子孫のコントロール
		/// </summary>
		public static Control[] All(Control parent)
		{
			// Depth-first: each child comes before its own descendants.
			return parent.Controls.Cast<Control>().SelectMany(c => new[] { c }.Concat(All(c))).ToArray();
		}
	}
}
