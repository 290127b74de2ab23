using System.Collections.ObjectModel;
using System.Linq;
using Garvelix.UI.Library;
using Xunit;

namespace Garvelix.Tests
{
	public class LibraryTests
	{
		[Fact]
		public void PagedCollectionShowsOnePageOfTheSourceAndFollowsIt()
		{
			// As DirectCharacterActionsDialogData pages the action buttons.
			var source = new ObservableCollection<int>(Enumerable.Range(0, 25));
			var paged = new PaginatedObservableCollection<int>(source) { ItemsPerPage = 10, CurrentPageID = 2 };
			int resets = 0;
			paged.CollectionChanged += (s, e) => resets++;

			Assert.Equal(new[] { 20, 21, 22, 23, 24 }, paged.ToArray());
			Assert.Equal(5, paged.Count);
			Assert.Equal(22, paged[2]);

			paged.CurrentPageID = 1;
			Assert.Equal(Enumerable.Range(10, 10), paged);
			source.Insert(0, -1);
			Assert.Equal(9, paged[0]);
			Assert.Equal(2, resets);

			// A value on the page is found and removed by equality.
			Assert.True(paged.Remove(12));
			Assert.DoesNotContain(12, source);

			// Removals that leave the shown page past the end leave it empty.
			paged.CurrentPageID = 2;
			while (source.Count > 19)
				source.RemoveAt(0);
			Assert.True(paged.Count == 0);
		}

		[Fact]
		public void FilteredCollectionKeepsOnlyMatchingItemsAndResetsOnChange()
		{
			// As VideoManager filters the compatible codecs.
			var source = new ObservableCollection<string> { "xvid", "mjpg", "x264" };
			var filtered = new FilteredObservableCollection<string>(source, s => s.StartsWith("x"));
			int resets = 0;
			filtered.CollectionChanged += (s, e) => resets++;

			Assert.Equal(new[] { "xvid", "x264" }, filtered);
			source.Add("xrgb");
			Assert.Equal(new[] { "xvid", "x264", "xrgb" }, filtered);
			Assert.Equal(1, resets);
		}
	}
}
