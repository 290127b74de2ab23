/*
 * Database entry for a preset scene that adds an online flag and a file name to the fields of
 * BaseDatabaseItem.
 */
namespace Garvelix.UI.ViewModel.Data
{
    using System.Diagnostics;

    [DebuggerDisplay("Name = {Name}, ID = {ID}, FileName={FileName}")]
    public class PresetSceneItem : BaseDatabaseItem
    {
        public bool IsOnline
        {
            get;
            set;
        }
        public string FileName
        {
            get;
            set;
        }
    }
}
