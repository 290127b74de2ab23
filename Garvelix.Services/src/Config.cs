using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Text;

namespace Garvelix.Services
{
	/// <summary>
	/// The program's own INI files in the game's Config folder (../GarvelixGame/Config), the same
	/// files the UI's Settings reads: UIConfig.ini holds the read-only configuration and
	/// UISettings.ini the user's settings. Read and written through the kernel32 profile
	/// functions, and read on every access, with no caching.
	/// </summary>
	public static class Config
	{
		/// <summary>
		/// Whether this is the Chinese build, from [General] IsChinese in UIConfig.ini; readable
		/// before the engine runs. Only "True" or "False" in any case parse; other text throws
		/// FormatException.
		/// </summary>
		public static Boolean IsChinese
		{
			get { return Convert.ToBoolean(ReadString(ConfigFileName, "General", "IsChinese", Boolean.FalseString)); }
		}

		/// <summary>
		/// Reads a user setting from UISettings.ini; a missing key returns the default, or an
		/// empty string when the default is null. Values are cut to 254 characters.
		/// </summary>
		public static String GetString(String section, String key, String defaultValue)
		{
			return ReadString(SettingsFileName, section, key, defaultValue);
		}

		public static void SetString(String section, String key, String value)
		{
			WritePrivateProfileString(section, key, value, SettingsFileName);
		}

		static String ConfigFileName { get { return Path.Combine(ConfigDirectory, "UIConfig.ini"); } }

		static String SettingsFileName { get { return Path.Combine(ConfigDirectory, "UISettings.ini"); } }

		static String ConfigDirectory
		{
			get { return Path.GetFullPath(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, @"..\GarvelixGame\Config")); }
		}

		static String ReadString(String fileName, String section, String key, String defaultValue)
		{
			StringBuilder stringBuilder = new StringBuilder(255);
			GetPrivateProfileString(section, key, (defaultValue == null) ? String.Empty : defaultValue, stringBuilder, stringBuilder.Capacity, fileName);
			return stringBuilder.ToString();
		}

		[DllImport("kernel32", EntryPoint="WritePrivateProfileString", SetLastError=true)]
		private static extern Int32 WritePrivateProfileString(String section, String key, String value, String fileName);

		[DllImport("kernel32", EntryPoint="GetPrivateProfileString")]
		private static extern Int32 GetPrivateProfileString(String section, String key, String defaultValue, StringBuilder value, Int32 size, String fileName);
	}
}
