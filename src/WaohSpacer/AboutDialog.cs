using System;
using System.Windows.Forms;
using System.Drawing;
using System.Diagnostics;

namespace WaohSpacer
{
	class AboutDialog : Form
	{
		public AboutDialog()
		{
			SuspendLayout();

			// ボタン以外の要素
			var picture = new PictureBox
			{
				Location = new Point(20, 20),
				SizeMode = PictureBoxSizeMode.AutoSize,
			};
			// 48x48サイズのアイコンを指定しても再現性が無いらしく、縁が切れる
			var icon = Properties.Resources.ProgramIcon;
			// Asks the icon for its 48x48 image and turns it into a bitmap, and the AutoSize
			// picture box then sizes itself to that bitmap.
			picture.Image = new Icon(icon, 48, 48).ToBitmap();
			var programName = new Label
			{
				Location = new Point(80, 30),
				Size = new Size(160, 20),
				TextAlign = ContentAlignment.TopCenter,
			};
			var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
			var versionString = version.Major + "." + version.Minor + "." + version.Build;
			programName.Text = "和欧スペーサー " + versionString;
			var copyright = new Label
			{
				Location = new Point(70, 50),
				Size = new Size(200, 20),
				TextAlign = ContentAlignment.TopCenter,
				Text = "Copyright (c) 2012 dalsavan",
			};
			var linkLabel1 = new LinkLabel
			{
				Location = new Point(80, 70),
				Size = new Size(160, 20),
				TextAlign = ContentAlignment.TopCenter,
				Text = "http://www.evnetro.example/",
			};
			// Marks the link as visited, then opens the address through the shell's default
			// handler.
			linkLabel1.LinkClicked += (object sender, LinkLabelLinkClickedEventArgs e) =>
			{
				linkLabel1.LinkVisited = true;
				Process.Start("http://www.evnetro.example/");
			};

			// OKボタン。勝手に追加されてくるレイアウトを修正するのでサイズ持ってる必要がある
			var buttonOK = new Button
			{
				Text = "OK",
			};
			// Clicking OK sets the form's DialogResult, which closes a dialog shown with
			// ShowDialog.
			buttonOK.DialogResult = DialogResult.OK;

			// ウィンドウのサイズ
			Size = new Size(280, 170);
			// 上記に追加
			Controls.AddRange(new Control[] { buttonOK, programName, copyright, linkLabel1, picture});

			// ウィンドウスタイル
			MaximizeBox = false;
			MinimizeBox = false;
			ShowInTaskbar = false;
			// デフォルトボタンの設定
			AcceptButton = buttonOK;
			// 枠
			FormBorderStyle = FormBorderStyle.FixedDialog;
			// 表示位置
			StartPosition = FormStartPosition.CenterParent;	// 親ウィンドウの中央

			// ウィンドウタイトル
			Text = "バージョン情報";

			// ボタンを中央に配置
			buttonOK.Top = 102;
			// Reads ClientSize after Size has been set. For example, a client width of 264 and a
			// button width of 75 give Left = (264 − 75) / 2 = 94 with integer division.
			buttonOK.Left = (ClientSize.Width - buttonOK.Width) / 2;

			ResumeLayout();
		}
	}
}
