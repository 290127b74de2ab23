/*
 * Holds the settings for a file open or save dialog and turns its list of filters into the single
 * pipe-separated filter string such dialogs take. Each FileFilter renders one description and
 * pattern pair, and Filter joins the pairs with further pipes. GetLocalisedFilter builds a filter
 * whose description text comes from the API's localisation lookup.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Garvelix.Services.Api;
using Garvelix.UI.Library;

namespace Garvelix.UI.ViewModel.Dialogs.File
{
    public abstract class FileDialogData : BaseNotify
    {
        public string Title { get; set; }
        public string InitialDirectory { get; set; }
        public string DefaultFileName { get; set; }
        public string DefaultExtension { get; set; }
        public IEnumerable<FileFilter> Filters { get; set; }

        // Display string|Filter string|Display string|Filter string
        public string Filter
        {
            get
            {
                var s = new StringBuilder();
                // Filters must be set before Filter is read, because a null list throws here. For
                // example, filters ("Images", "*.png", "*.jpg") and ("All", "*.*") produce "Images
                // (*.png, *.jpg)|*.png;*.jpg|All (*.*)|*.*".
                foreach (var f in Filters)
                {
                    if (s.Length > 0)
                        s.Append("|");
                    s.Append(f.ToString());
                }
                return s.ToString();
            }
        }

        public class FileFilter
        {
            public FileFilter(string description, params string[] extensions)
            {
                Extensions = new List<string>(extensions);
                Description = description;
            }

            public List<string> Extensions { get; private set; }
            public string Description { get; private set; }

            // Display string (*.ext1, *.ext2)|*.ext1;*.ext2
            public override string ToString()
            {
                // Null or empty extensions are dropped from both the shown list and the pattern.
                // Extensions are used exactly as given, so callers supply the "*." prefix
                // themselves.
                var exts = Extensions.Where(e => !string.IsNullOrEmpty(e));
                var s = string.Format("{0} ({1})|{2}",
                    Description,
                    string.Join(", ", exts),
                    string.Join(";", exts));

                return s;
            }
        }

        public static FileFilter GetLocalisedFilter(
            string sectionID, string descriptionID, params string[] extensions)
        {
            var description =
                Garvelix.Services.Api.ApiManager.Localise(sectionID, descriptionID, 4096);

            return new FileFilter(description, extensions);
        }
    }
}
