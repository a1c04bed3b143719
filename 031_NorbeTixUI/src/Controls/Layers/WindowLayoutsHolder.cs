/*
 * Holds the saved layout entries of all persisted windows in one array that the Writable
 * attributes mark for configuration storage.
 */
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace NorbeTix.UI.Controls.Layers
{
    [Writable]
    public sealed class WindowLayoutsHolder
    {
        [WritableValue]
        public WindowLayoutInformation[] Windows { get; set; }

        public void StoreWindow(string windowId, double left, double top, double width, double height,
            double restoreWidth, double restoreHeight, SilverWindowState windowState)
        {
            // An existing entry for the id is updated in place and a new id appends one, so
            // StoreWindow itself never adds a second entry for an id.
            var window = GetWindow(windowId);
            if (window == null)
            {
                window = new WindowLayoutInformation {WindowId = windowId};
                // The array is rebuilt with the new entry at the end; a null array is treated as
                // empty.
                Windows = (Windows ?? new WindowLayoutInformation[0]).Concat(new[] {window}).ToArray();
            }

            window.Left = left;
            window.Top = top;
            window.Width = width;
            window.Height = height;
            window.RestoreSizeWidth = restoreWidth;
            window.RestoreSizeHeight = restoreHeight;
            window.WindowState = (int) windowState;
        }

        public WindowLayoutInformation GetWindow(string windowId)
        {
            if (Windows == null || Windows.Length == 0)
                return null;
            // Ids match by exact, case-sensitive string equality; the first match is returned, or
            // null if there is none.
            return Windows.FirstOrDefault(w => w.WindowId == windowId);
        }
    }
}
