using System.IO;
using Garvelix.UI.Library;
using Xunit;

namespace Garvelix.Tests
{
	public class IniFileTests
	{
		[Fact]
		public void IniFileReadsBackWhatItWroteAndDefaultsWhatIsMissing()
		{
			// Through kernel32's profile functions, which Mono gets from stubs/native.
			string path = Path.Combine(Path.GetTempPath(), "garvelix-test.ini");
			File.Delete(path);
			IniFile ini = new IniFile(path);
			ini.WriteString("Paths", "Movies", "/home/movies");
			ini.WriteInt("Window", "Width", 640);
			ini.WriteString("Paths", "Movies", "/data/movies");

			Assert.Equal("/data/movies", ini.ReadString("Paths", "Movies"));
			Assert.Equal(640, ini.ReadInt("Window", "Width", 0));
			Assert.Equal("none", ini.ReadString("Paths", "Music", "none"));
			Assert.Equal(7, ini.ReadInt("Sound", "Volume", 7));
		}
	}
}
