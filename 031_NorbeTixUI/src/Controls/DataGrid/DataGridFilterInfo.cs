/*
 * A stored pair of a numeric identifier and the filter text entered for it.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace NorbeTix.UI.Controls.DataGrid
{
    [Writable]
    public class DataGridFilterInfo
    {
        [WritableValue]
        public int Id { get; set; }

        [WritableValue]
        public string FilterText { get; set; }
    }
}
