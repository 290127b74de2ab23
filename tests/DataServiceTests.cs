/*
 * Writes a content folder under the temp directory with a catalogue that lists two packs and holds
 * pack 1's files, loads it with XmlDataService.Create, and checks the answers the engine would
 * get. Find methods return an index into a list, or -1 for an unknown ID. Get methods fill a
 * Native struct from that index and return false when it is out of range, so the tests pass a Find
 * result straight into a Get. xUnit builds a new instance for each test, so every test loads its
 * own folder and Dispose deletes it.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using Garvelix.Services.Data;
using Xunit;

namespace Garvelix.Tests
{
	/// <summary>
	/// The content catalogue as XmlDataService loads it from a content folder (Content.xml and one
	/// folder of XML per installed pack), answering the engine's data queries.
	/// </summary>
	public class DataServiceTests : IDisposable
	{
		/// <summary>
		/// A GUID in the name gives each instance its own folder, so tests never read each other's
		/// files.
		/// </summary>
		readonly string m_Directory = Path.Combine(Path.GetTempPath(), "GarvelixData" + Guid.NewGuid().ToString("N"));
		readonly IDataService m_Service;

		public DataServiceTests()
		{
			// Pack 1 is installed (it has its folder with ContentPack.xml); pack 2 is only listed.
			Write("Content.xml", @"<Data>
				<ContentPacks><ContentPack ID='1' Name='Base' MD5='aa' /><ContentPack ID='2' Name='Extra' MD5='bb' /></ContentPacks>
				<CharacterItems><Item ID='5' OwnerID='10' PackID='1' /></CharacterItems>
				<Props><Item ID='100' PackID='1' /></Props>
			</Data>");
			Write("1/ContentPack.xml", "<ContentPack ID='1' Name='Base' MD5='aa' />");
			// Style 10 has SortOrder 2 and style 11 has SortOrder 1, so after sorting Ann is at
			// index 0 and Bob at index 1.
			Write("1/Characters.xml", @"<Data><Styles>
				<Style ID='10' AnimationSkeletonID='3' SortOrder='2'><Name>Bob</Name><MorphemeNetwork ID1='7' ID2='8' ID3='9' ID4='6' /></Style>
				<Style ID='11' SortOrder='1'><Name>Ann</Name></Style>
			</Styles></Data>");
			// Item 100 is linked to category 4, and GetPropItem copies its DefaultProfile Data
			// string into the caller's buffer.
			Write("1/Props.xml", @"<PropData>
				<Categories><Category ID='4' Name='Chairs' /></Categories>
				<Items><Item ID='100'><Name>Chair</Name><Location>chair.pkg</Location><DefaultProfile Data='scale=2' /></Item></Items>
				<CategoryItemLinks><CategoryItemLink CategoryID='4' ItemID='100' /></CategoryItemLinks>
			</PropData>");
			// The first test walks a chain of IDs: category 20, item 30, detail 50, state 40. Each
			// step is found by the ID the previous record names.
			Write("1/Animations.xml", @"<Data>
				<Categories><Category ID='20' StyleID='3'><Name>Dance</Name></Category></Categories>
				<Items><Item ID='30' CategoryID='20' StyleID='3'><Name>Jig</Name></Item></Items>
				<States><State ID='40' SkeletonID='3'><Name>Standing</Name></State></States>
				<ItemDetails><ItemDetail ID='50' AnimationID='30' StateID='40' NumLoops='2'><InternalName>jig_01</InternalName></ItemDetail></ItemDetails>
			</Data>");
			// The one sound category has ID 7 and Type 2. The test expects IsSoundAvailable(2) to
			// be true and IsSoundAvailable(1) to be false.
			Write("1/Assets.xml", @"<Data>
				<SoundCategories><SoundCategory ID='7' Type='2'><Name>Music</Name></SoundCategory></SoundCategories>
				<SoundItems><SoundItem ID='60' CategoryID='7'><Name>Tune</Name></SoundItem></SoundItems>
			</Data>");
			// This is called only after every file is written, so the service is built from the
			// complete folder.
			m_Service = XmlDataService.Create(m_Directory);
		}

		public void Dispose()
		{
			// The delete is recursive so that the pack subfolder goes too.
			Directory.Delete(m_Directory, true);
		}

		void Write(string name, string xml)
		{
			string fileName = Path.Combine(m_Directory, name);
			// A name such as "1/Props.xml" holds a subfolder, which must exist before WriteAllText
			// can create the file.
			Directory.CreateDirectory(Path.GetDirectoryName(fileName));
			File.WriteAllText(fileName, xml);
		}

		[Fact]
		public void CatalogueAnswersTheEnginesQueries()
		{
			// Styles come sorted by SortOrder.
			Assert.Equal(2, m_Service.GetNumCharacterStyles());
			// Style 10 sorts second, so the index returned here is 1, the first value checked
			// below.
			int style = m_Service.FindCharacterStyle(10);
			var nativeStyle = new Garvelix.Services.Data.Character.Style.Native();
			Assert.True(m_Service.GetCharacterStyle(style, ref nativeStyle));
			// The 6 comes from the ID4 attribute of the nested MorphemeNetwork element.
			Assert.Equal(new object[] { 1, "Bob", 3, 6 }, new object[] { style, nativeStyle.Name, nativeStyle.AnimationSkeletonID, nativeStyle.MorphemeNetwork.ID4 });

			Assert.Equal(1, m_Service.GetNumPropItems());
			int item = m_Service.FindPropItem(100);
			var nativeItem = new Garvelix.Services.Data.Prop.Item.Native();
			// The 32 bytes hold 16 two-byte characters, and 16 is the size handed to GetPropItem.
			// "scale=2" fits and is read back as UTF-16.
			IntPtr profile = Marshal.AllocHGlobal(2 * 16);
			try
			{
				Assert.True(m_Service.GetPropItem(item, ref nativeItem, profile, 16));
				Assert.Equal("chair.pkg", nativeItem.Location);
				Assert.Equal("scale=2", Marshal.PtrToStringUni(profile));
			}
			finally
			{
				Marshal.FreeHGlobal(profile);
			}
			var nativeLink = new Garvelix.Services.Data.Prop.CategoryItemLink.Native();
			Assert.True(m_Service.GetPropCategoryItemLink(m_Service.FindPropCategoryItemLinkByItemID(100, 0), ref nativeLink));
			Assert.Equal(4, nativeLink.CategoryID);

			var nativeAnimation = new Garvelix.Services.Data.Animation.Item.Native();
			Assert.True(m_Service.GetAnimationItem(m_Service.FindAnimationItemByCategoryID(20, 0), ref nativeAnimation));
			Assert.Equal("Jig", nativeAnimation.Name);
			var nativeDetail = new Garvelix.Services.Data.Animation.ItemDetail.Native();
			Assert.True(m_Service.GetAnimationItemDetail(m_Service.FindAnimationItemDetailByItemID(30, 0), ref nativeDetail));
			Assert.Equal("jig_01", nativeDetail.InternalName);
			// The detail names state 40, and the only state is at index 0.
			Assert.Equal(0, m_Service.FindAnimationState(nativeDetail.StateID));

			// A sound's category is found by its ID, not by its place in the list.
			Assert.True(m_Service.IsSoundAvailable(2));
			Assert.False(m_Service.IsSoundAvailable(1));
		}

		[Fact]
		public void UnknownIDsAreNotFound()
		{
			var nativeItem = new Garvelix.Services.Data.Prop.Item.Native();
			var nativeStyle = new Garvelix.Services.Data.Character.Style.Native();
			Assert.Equal(-1, m_Service.FindPropItem(999));
			Assert.Equal(-1, m_Service.FindCharacterStyle(999));
			Assert.Equal(-1, m_Service.FindAnimationItem(999));
			// The -1 that a failed Find returns is refused here with a zero pointer and size.
			Assert.False(m_Service.GetPropItem(-1, ref nativeItem, IntPtr.Zero, 0));
			// The count is one past the last index, so Get returns false for it.
			Assert.False(m_Service.GetCharacterStyle(m_Service.GetNumCharacterStyles(), ref nativeStyle));
			// Pack lookups for an unknown item return 0, not -1.
			Assert.Equal(0, m_Service.GetContentPackIDByPropItemID(999));
			Assert.False(m_Service.IsContentPackUpdateCompatible(999));
		}

		[Fact]
		public void ListedPackWithoutItsFolderIsNotInstalled()
		{
			// Both listed packs are counted, whether or not they are installed.
			Assert.Equal(2, m_Service.GetNumContentPacks());
			Assert.True(m_Service.IsContentPackInstalled(1));
			Assert.False(m_Service.IsContentPackInstalled(2));
			// Pack 2 has an MD5 in the catalogue but no folder, and it is still not up to date.
			Assert.False(m_Service.IsContentPackUpToDate(2));
		}

		[Fact]
		public void ItemsNameThePackThatBringsThem()
		{
			// A character item is found by its style (OwnerID) and its ID.
			Assert.Equal(1, m_Service.GetContentPackIDByPropItemID(100));
			Assert.Equal(1, m_Service.GetContentPackIDByCharacterItemID(10, 5));
			// Item 5 exists but belongs to style 10, so asking with style 11 returns 0. The style
			// and the item ID must both match.
			Assert.Equal(0, m_Service.GetContentPackIDByCharacterItemID(11, 5));
		}
	}
}
