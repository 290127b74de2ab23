/*
 * Reads and writes typed values in a Windows INI file through the kernel32 profile-string
 * functions, using the file name given at construction. Integers and booleans are stored as their
 * ToString text and parsed back with Convert. Arrays are stored as a Count key plus one indexed
 * key per element. No values are cached in this object; each call goes through the API.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using System.Linq;
using System.Collections.Generic;

namespace Garvelix.UI.Library
{
	public class IniFile
	{
		public String FileName
		{
			get;
			private set;
		}
		
		public IniFile(String fileName)
		{
			this.FileName = fileName;
		}

		[DllImport("kernel32", EntryPoint="WritePrivateProfileString", SetLastError=true)]
		private static extern Int32 WritePrivateProfileString(String section, String key, String value, String fileName);

		[DllImport("kernel32", EntryPoint="GetPrivateProfileString")]
		private static extern Int32 GetPrivateProfileString(String section, String key, String defaultValue, StringBuilder value, Int32 size, String fileName);

		public void WriteString(String section, String key, String value)
		{
			WritePrivateProfileString(section, key, value, FileName);
		}

		public String ReadString(String section, String key, String defaultValue = null)
		{
			// Values longer than the 255-character buffer come back cut short; a missing key
			// yields defaultValue, or an empty string when that is null.
			StringBuilder stringBuilder = new StringBuilder(255);
			GetPrivateProfileString(section, key, (defaultValue == null) ? String.Empty : defaultValue, stringBuilder, stringBuilder.Capacity, FileName);
			return stringBuilder.ToString();
		}

		public void WriteInt(String section, String key, Int32 value)
		{
			WriteString(section, key, value.ToString());
		}

		public Int32 ReadInt(String section, String key, Int32 defaultValue)
		{
			String stringValue = ReadString(section, key, defaultValue.ToString());
			// A stored value that is not an integer makes Convert.ToInt32 throw FormatException.
			return Convert.ToInt32(stringValue);
		}

		public void WriteBool(String section, String key, Boolean value)
		{
			WriteString(section, key, value.ToString());
		}

		public Boolean ReadBool(String section, String key, Boolean defaultValue)
		{
			String stringValue = ReadString(section, key, defaultValue ? Boolean.TrueString : Boolean.FalseString);
			// Convert.ToBoolean accepts True or False in any case and throws on other text.
			return Convert.ToBoolean(stringValue);
		}

		public void WriteStringArray(String section, String key, IEnumerable<String> values)
		{
			// For key Recent and two values, this writes Recent.Count=2, Recent[0] and Recent[1].
			WriteInt(section, String.Format("{0}.Count", key), values.Count());
			
			for (Int32 count = 0; count < values.Count(); count++)
			{
				WriteString(section, String.Format("{0}[{1}]", key, count), values.ElementAt(count));
			}
		}

		public IEnumerable<String> ReadStringArray(String section, String key)
		{
			List<String> values = new List<String>();
			// A missing Count key reads as 0, giving an empty list; indexed keys beyond Count are
			// ignored.
			Int32 count = ReadInt(section, String.Format("{0}.Count", key), 0);
			
			for (Int32 i = 0; i < count; i++)
			{
				values.Add(ReadString(section, String.Format("{0}[{1}]", key, i), null));
			}

			return values;
		}
		
		public void WriteIntArray(String section, String key, IEnumerable<Int32> values)
		{
			WriteInt(section, String.Format("{0}.Count", key), values.Count());
			
			for (Int32 count = 0; count < values.Count(); count++)
			{
				WriteInt(section, String.Format("{0}[{1}]", key, count), values.ElementAt(count));
			}
		}
		
		public IEnumerable<Int32> ReadIntArray(String section, String key)
		{
			List<Int32> values = new List<Int32>();
			Int32 count = ReadInt(section, String.Format("{0}.Count", key), 0);
			
			for (Int32 i = 0; i < count; i++)
			{
				values.Add(ReadInt(section, String.Format("{0}[{1}]", key, i), 0));
			}

			return values;
		}
	}
}
