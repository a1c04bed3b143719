/*
 * Data source with an item selection event and an inline edit switch.
 */
using System;

namespace NorbeTix.UI.Controls.DataGrid
{
    public interface ISilverDataSource
    {
        event EventHandler<SilverDataGridSelectionEventArgs> ItemSelected;
        bool InlineEdit { get; set; }
    }
}
