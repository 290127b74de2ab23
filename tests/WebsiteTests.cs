using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Xml.Linq;
using Garvelix.Services.Data;
using Garvelix.Services.Website;
using Xunit;

namespace Garvelix.Tests
{
	/// <summary>
	/// The website services as the program creates them (WebserviceHandler.Create(),
	/// GarvelixChinaService.Create()), against the website stand-in (stubs/WebsiteServer) on the
	/// address tests/App.config gives them.
	/// </summary>
	public class WebsiteTests : IDisposable
	{
		readonly string m_DataFile = Path.GetTempFileName();
		WebsiteServer.WebsiteServer m_Server;

		public WebsiteTests()
		{
			// The engine stand-in's version; Engine.Version is read once a process.
			Environment.SetEnvironmentVariable("GARVELIX_VERSION", "2.3.0.41");
			Serve(Engine.Version);
		}

		public void Dispose()
		{
			m_Server.Dispose();
			File.Delete(m_DataFile);
		}

		/// The stand-in serves its example data, with the given latest version.
		void Serve(string latestVersion)
		{
			XElement data = XElement.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Website.xml"));
			data.Element("Version").SetAttributeValue("Number", latestVersion);
			data.Save(m_DataFile);
			m_Server = new WebsiteServer.WebsiteServer(m_DataFile, "http://127.0.0.1:8731/");
		}

		/// ValidateVersion, closing its dialog if one shows; dialog is the dialog's text, null if none showed.
		static bool ValidateVersion(IWebsiteService website, out string dialog)
		{
			string text = null;
			using (var timer = new Timer { Interval = 100 })
			{
				timer.Tick += (sender, e) =>
				{
					foreach (Form form in Application.OpenForms.OfType<MessageForm>().ToList())
					{
						text = string.Join(" ", form.Controls.Cast<Control>().Select(c => c.Text));
						form.Close();
					}
				};
				timer.Start();
				bool result = website.ValidateVersion();
				dialog = text;
				return result;
			}
		}

		[Fact]
		public void CurrentVersionPassesAndAnOlderOneIsToldOfTheUpdate()
		{
			string dialog, url;
			var website = WebserviceHandler.Create();
			Assert.True(ValidateVersion(website, out dialog));
			Assert.Null(dialog);
			Assert.True(website.IsAvailable());
			Assert.False(website.IsUpdateAvailable(Engine.Version, out url));

			m_Server.Dispose();
			Serve("2.4");
			website = WebserviceHandler.Create();
			Assert.True(website.IsUpdateAvailable(Engine.Version, out url));
			Assert.Equal("http://127.0.0.1:8731/download/Garvelix.exe", url);
			// Closing the dialog instead of carrying on fails the check.
			Assert.False(ValidateVersion(website, out dialog));
			Assert.Contains(url, dialog);
		}

		[Fact]
		public void LoginChecksThePasswordAndLogoutEndsTheSession()
		{
			var website = WebserviceHandler.Create();
			Assert.False(website.Login("director", "cut"));
			Assert.False(website.Logout());
			Assert.True(website.Login("director", "clapperboard"));
			Assert.True(website.Logout());
		}

		[Fact]
		public void OnlinePropsArriveWithTheirCategoriesAndLinks()
		{
			var website = WebserviceHandler.Create();
			Assert.Equal("Furniture", website.OnlinePropCategories.Single().Name);
			Assert.Equal("Armchair", website.OnlinePropItems.Single().Name);
			var link = website.OnlinePropCategoryItemLinks.Single();
			Assert.Equal(100, link.CategoryID);
			Assert.Equal(5000, link.ItemID);
			// The engine's form of the list.
			var item = new Services.Data.Prop.Item.Native();
			Assert.Equal(1, website.GetNumOnlinePropItems());
			Assert.True(website.GetOnlinePropItem(0, ref item));
			Assert.Equal("ob_furniture.armchair", item.Location);
			Assert.True(item.CanBeStoodOn);
			Assert.False(website.GetOnlinePropItem(1, ref item));

			Assert.Equal("http://127.0.0.1:8731/eggs/1.html", website.GetEasterEggUrl(1));
		}

		[Fact]
		public void RenderCostComesFromThePriceTable()
		{
			var website = WebserviceHandler.Create();
			// 2.40 a minute for 1280x720: 90 s cost 3.60, 20 s the minimum of 1.
			Assert.Equal(3.6f, website.GetRenderCost(90000, 1280, 720), 4);
			Assert.Equal(1f, website.GetRenderCost(20000, 1280, 720));
			Assert.Equal(-1f, website.GetRenderCost(90000, 640, 480));
		}

		[Fact]
		public void LicenceActivationIsRefused()
		{
			string licenceData;
			Assert.Equal(ActivationRequestResult.CantFindDetails,
				WebserviceHandler.Create().RequestLicenceActivation("ABCD-EFGH", "00:11:22:33:44:55", out licenceData));
			Assert.Equal("", licenceData);
			Assert.Equal(ActivationRequestResult.CantFindDetails,
				GarvelixChinaService.Create().RequestLicenceActivation("ABCD-EFGH", "00:11:22:33:44:55", out licenceData));
		}
	}
}
