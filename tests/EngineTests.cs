using System;
using System.IO;
using Garvelix.Services.Api;
using Garvelix.Services.Data;
using Garvelix.Services.Image;
using Garvelix.Services.VideoUpload;
using Xunit;

namespace Garvelix.Tests
{
	/// <summary>
	/// The program's side of the engine boundary, run against the engine's stand-in (stubs/native).
	/// </summary>
	public class EngineTests
	{
		[Fact]
		public void InitialiseAndServicesAreHandedToTheEngine()
		{
			string directory = Path.Combine(Path.GetTempPath(), "GarvelixEngine" + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(directory);
			File.WriteAllText(Path.Combine(directory, "Content.xml"), "<Data />");
			try
			{
				Engine.Initialise(IntPtr.Zero);
				Engine.RegisterDataService(XmlDataService.Create(directory));
				Engine.RegisterImageService(GenericImageService.Create());
				Engine.RegisterVideoUploadService(YouTubeService.Create());
			}
			finally
			{
				Directory.Delete(directory, true);
			}

			// The engine filled in the functions ApiManager calls; a licence check stays refused.
			Assert.True(ApiManager.IsRegistered);
			Assert.False(ApiManager.IsFeatureLicenced(FeatureTypeID.ImportObject));
		}
	}
}
