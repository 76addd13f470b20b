/*
 * Entry point that enables visual styles and runs MainForm's message loop until the form closes.
 */
using System;
using System.Windows.Forms;

namespace WaohSpacer
{
	class Program
	{
		[STAThread]	// COM との相互運用で必要
		static void Main()
		{
			Application.EnableVisualStyles();	// ビジュアルスタイルを有効にする
			Application.Run(new MainForm());	// MainFormインスタンスをメインフォームとして実行
		}
	}
}
