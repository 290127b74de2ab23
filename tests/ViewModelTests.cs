/*
 * Tests the view-models by calling the engine's callback delegates on an ApiManager.FromGarvelix
 * and then checking events and properties on managers created separately. Those managers are never
 * handed the engine object, yet they still receive its callbacks. RecentlyUsed is checked across
 * two Settings objects, so its scene list must be kept in the UI settings file.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Garvelix.Services.Api;
using Garvelix.UI.ViewModel.Licence;
using Garvelix.UI.ViewModel.State;
using Xunit;

namespace Garvelix.Tests
{
	/// <summary>
	/// Garvelix.UI.ViewModel's view-models that load without WPF, driven through the callbacks the engine calls.
	/// </summary>
	public class ViewModelTests
	{
		readonly ApiManager.FromGarvelix m_Engine = new ApiManager.FromGarvelix();

		[Fact]
		public void CountdownTicksReachTheTransport()
		{
			var transport = new TransportManager();
			var ticks = new List<string>();
			transport.CountDownTick += (s, e) => ticks.Add($"{e.OldValue}->{e.Value}");

			m_Engine.m_OnCountdownTick(3);
			m_Engine.m_OnCountdownTick(2);

			// The first tick reports 0 as its old value, so the count starts at 0.
			Assert.Equal(new[] { "0->3", "3->2" }, ticks);
		}

		[Fact]
		public void LicenceIsWhatTheEngineReports()
		{
			var licence = new LicenceManager();
			int changes = 0;
			licence.LicenceChanged += (s, e) => changes++;
			Assert.True(licence.IsPlay);

			m_Engine.m_OnLicenceChanged(false, LicenceTypeID.PlayPlus, "Ann", "2024-01-01", "2024-01-01", "", "", "");
			Assert.True(licence.IsPlayPlus);
			Assert.Equal("Licensed to Ann, valid from 2024-01-01", licence.ToString());
			// One callback with PlayPlus, a name and a start date changes the licence text and
			// raises LicenceChanged exactly once.
			Assert.Equal(1, changes);
		}

		[Fact]
		public void PasteFollowsTheEnginesClipboard()
		{
			var clipboard = new Clipboard();
			var changed = new List<string>();
			clipboard.PropertyChanged += (s, e) => changed.Add(e.PropertyName);

			m_Engine.m_OnClipboardChanged(false, false, true);

			Assert.True(clipboard.CanPaste);
			Assert.Equal(new[] { "CanPaste" }, changed);
		}

		[Fact]
		public void RecentScenesAreKeptInUISettingsMostRecentFirst()
		{
			// Settings' UISettings.ini is in ../GarvelixGame/Config beside the program.
			Directory.CreateDirectory(Path.GetFullPath(Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, @"..\GarvelixGame\Config")));
			var recent = new RecentlyUsed(new Settings());
			for (int i = 0; i < 12; i++)
				recent.AddScene("scene" + i + ".set");
			// Re-adding scene5 moves it to the front instead of adding it twice; only 10 scenes
			// are kept, so of scene0 to scene11, scenes 0 and 1 drop out.
			recent.AddScene("scene5.set");

			var reloaded = new RecentlyUsed(new Settings());

			var expected = new[] { 5, 11, 10, 9, 8, 7, 6, 4, 3, 2 }.Select(i => "scene" + i + ".set");
			Assert.Equal(expected, reloaded.Scenes);
		}
	}
}
