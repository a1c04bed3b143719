/*
 * A column's layout, sorting, visibility and formatting settings, stored through the
 * configuration-storage attributes. It also derives an integer identifier from the column's title
 * and binding path.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Report;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Utilities.Data;

namespace NorbeTix.UI.Controls.DataGrid
{
    [Writable]
    public class DataGridColumnInfo
    {
        [WritableValue]
        public string Title { get; set; }

        [WritableValue]
        public string BindingPath { get; set; }

        [WritableValue]
        public bool CanUserGroup { get; set; }

        [WritableValue]
        public bool CanUserFilter { get; set; }

        [WritableValue]
        public bool CanUserSort { get; set; }

        [WritableValue]
        public int DisplayIndex { get; set; }

        [WritableValue]
        public double Width { get; set; }

        [WritableValue]
        public SortOrder SortOrder { get; set; }

        [WritableValue]
        public bool IsHidden { get; set; }

        [WritableValue]
        public bool IsVisible { get; set; }

        [WritableValue]
        public TextWrapping Wrapping { get; set; }
        
        [WritableValue]
        public string FullTypeName { get; set; }
        
        [WritableValue]
        public DateTimeFormat DateTimeFormat { get; set; }

        [WritableValue]
        public NumberFormat NumberFormat { get; set; }

        [WritableValue]
        public string StringFormat { get; set; }

        [WritableValue]
        public TextAlignment Alignment { get; set; }

        /// <summary>
        /// Instance form of the static overload, using this column's own Title and BindingPath.
        /// </summary>
        public int GetColumnId()
        {
            return GetColumnId(Title, BindingPath);
        }

        public static int GetColumnId(string title, string bindingPath)
        {
            // A null title or path is hashed as the empty string.
            int titleHashCode = (title??string.Empty).GetHashCode();
            int bindingPathCode = (bindingPath?? string.Empty).GetHashCode();
            // If both hashes are equal, XOR would give zero, so the shared hash is returned
            // instead. Otherwise the hashes are XORed. For example, a title and a binding path
            // that are the same string give that string's hash rather than 0.
            return titleHashCode == bindingPathCode ? titleHashCode : titleHashCode ^ bindingPathCode;
        }
    }                      
}
