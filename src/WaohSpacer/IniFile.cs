/*
 * Keeps the main window's settings in an INI file through the Win32 private-profile functions.
 * IniBase fixes the file path and wraps the read and write calls. IniFile maps each key of the
 * single "Main" section onto a property of the MainForm it was given. LoadIni pushes stored
 * values, or defaults when they are missing, into the form, and SaveIni reads them back out. Both
 * need the form's edit box and menus to exist already, because the form's setters touch them.
 */
using System.Text;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Windows.Forms;

namespace WaohSpacer
{
	/// <summary>
	/// INIファイル
	/// </summary>
	abstract class IniBase
	{
		[DllImport("kernel32.dll", EntryPoint = "GetPrivateProfileStringA")]
		private static extern int GetPrivateProfileString(
			string lpSectName,		// セクション名
			string lpKeyName,		// キー名
			string lpDefault,		// 初期文字列(初期値のみ)
			StringBuilder lpReturnedString,	// 値
			int nSize,				// 値のサイズ
			string lpFileName		// INIファイル名
		);

		[DllImport("kernel32.dll", EntryPoint = "WritePrivateProfileStringA")]
		private static extern int WritePrivateProfileString(
			string lpSectName,	// セクション名
			string lpKeyName,	// キー名
			string lpValue,		// 値
			string lpFileName	// INIファイル名
		);

		/// <summary>
		/// Size of the read buffer. The API cuts longer values to fit, so at most 1023 characters
		/// come back.
		/// </summary>
		private const int size = 1024;									// バッファサイズ
		private readonly string path;							// INIファイルのパス

		/// <summary>
		/// Iniファイルを読み込みます。
		/// </summary>
		public abstract void LoadIni();
		/// <summary>
		/// Iniファイルの書き出しを行います。
		/// </summary>
		public abstract void SaveIni();

		/// <summary>
		/// IniBaseへのファイルパスを受け取ってインスタンスを初期化します。
		/// </summary>
		/// <param name="filename">INIファイルが存在するパス</param>
		public IniBase(string filename)
		{
			// The path is fixed once, from the process's working directory at construction time
			// rather than the executable's folder. A later change of directory does not move the
			// file.
			var currentDirectory = System.IO.Directory.GetCurrentDirectory();
			// Adds a backslash only when the directory lacks one, as a drive root already has. So
			// "C:\" plus "config.ini" gives "C:\config.ini", not a doubled separator.
			if (currentDirectory[currentDirectory.Length - 1] != '\\')
			{
				currentDirectory += "\\";
			}
			path = currentDirectory + filename;
		}

		/// <summary>
		/// 特定セクション、キーのデータを読込みます。
		/// </summary>
		protected string GetProperty(string section, string key, string defaultValue)
		{
			StringBuilder retVal = new StringBuilder(size);
			// Fills retVal with the stored value, or with defaultValue when the file, section or
			// key is missing. The returned count is ignored.
			GetPrivateProfileString(section, key, defaultValue, retVal, size, path);
			return retVal.ToString();
		}
		/// <summary>
		/// 特定セクション、キーのデータを書込みます。
		/// </summary>
		protected void SetProperty(string section, string key, string value)
		{
			// The API creates the file, section or key as needed; the success result is ignored.
			WritePrivateProfileString(section, key, value, path);
		}
	}

	/// <summary>
	/// メイン画面のINIファイル
	/// </summary>
	class IniFile : IniBase
	{
		/// <summary>
		/// The form whose properties LoadIni sets and SaveIni reads; it is held for this object's
		/// lifetime.
		/// </summary>
		private MainForm caller;								// 呼び出し元のクラス

		/*** ここから設定項目 ***/
		private string secMain	 = "Main";
		private string keyTop	 = "Top";
		private string keyLeft	 = "Left";
		private string keyWidth	 = "Width";
		private string keyHeight = "Height";
		private string keySpacing = "Spacing";
		private string keyWrap = "Wrap";
		private string keyFontSize = "FontSize";
		private string keyFontFamily = "FontFamily";
		/*** ここまで ***/

		/// <summary>
		/// MainFormへのインスタンスとファイルパスを受け取ってインスタンスを初期化します。
		/// </summary>
		/// <param name="filename">INIファイルのパス</param>
		/// <param name="caller">呼び出し元のMainFormへの参照</param>
		public IniFile(string filename, MainForm caller) : base(filename)
		{
			this.caller = caller;
		}

		/// <summary>
		/// Iniファイルを読み込みします。
		/// </summary>
		public override void LoadIni()
		{
			string value;

			// ウィンドウの座標・サイズをiniから取得
			value = GetProperty(secMain, keyTop, "60");
			// Each stored number goes through int.Parse, which throws if the file holds text that
			// is not an integer. LoadIni does not catch this itself.
			caller.Top = int.Parse(value);
			value = GetProperty(secMain, keyLeft, "40");
			caller.Left = int.Parse(value);
			value = GetProperty(secMain, keyWidth, "640");
			caller.Width = int.Parse(value);
			value = GetProperty(secMain, keyHeight, "480");
			caller.Height = int.Parse(value);

			// スペーシング
			value = GetProperty(secMain, keySpacing, "1");
			// Only the exact string "0" turns spacing off; any other stored text turns it on.
			caller.SpacingEnabled = value != "0";

			// ワードラップ
			value = GetProperty(secMain, keyWrap, "1");
			caller.WordWrap = value != "0";

			// フォント
			string SizeStr = GetProperty(secMain, keyFontSize, "12");
			string FontValue = GetProperty(secMain, keyFontFamily, "ＭＳ ゴシック");
			// Goes through MainForm's own Font property, so only the edit box font changes. The
			// size is parsed with the current culture, the same culture SaveIni writes it in.
			caller.Font = new Font(FontValue, float.Parse(SizeStr));
		}

		/// <summary>
		/// Iniファイルの書き出しを行います。
		/// </summary>
		public override void SaveIni()
		{
			string value;

			// Bounds are saved only while the window is neither maximized nor minimized. The file
			// therefore keeps the last normal position and size.
			if (caller.WindowState == FormWindowState.Normal)
			{
				// ウィンドウの座標・サイズの保存
				value = caller.Top.ToString();
				SetProperty(secMain, keyTop, value);
				value = caller.Left.ToString();
				SetProperty(secMain, keyLeft, value);
				value = caller.Width.ToString();
				SetProperty(secMain, keyWidth, value);
				value = caller.Height.ToString();
				SetProperty(secMain, keyHeight, value);
			}

			// スペーシングの有効化
			value = caller.SpacingEnabled ? "1" : "0";
			SetProperty(secMain, keySpacing, value);

			// 折り返しの設定
			value = caller.WordWrap ? "1" : "0";
			SetProperty(secMain, keyWrap, value);

			// フォント
			value = caller.Font.Size.ToString();
			// Font.Size is written in the current culture's number format, so float.Parse in
			// LoadIni can read it back.
			SetProperty(secMain, keyFontSize, value);
			value = caller.Font.Name;
			SetProperty(secMain, keyFontFamily, value);
		}
	}
}
