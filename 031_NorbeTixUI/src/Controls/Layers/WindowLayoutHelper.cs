/*
 * Loads and saves each window's size, position and state through the local settings service, keyed
 * by window id and kept together in one WindowLayoutsHolder. Restoring reads the holder and looks
 * the id up; saving loads the holder or starts a new one, updates the entry and writes the whole
 * holder back.
 */
using NorbeTix.UI.LocalServices;
using System.Windows.Controls;
using System.Windows;

namespace NorbeTix.UI.Controls.Layers
{
    public static class WindowLayoutHelper
    {
        private const string WINDOW_LOCATIONS_FILE = "window locations.info";

        public static WindowLayoutInformation RestoreSizeAndPosition(string windowId)
        {
            // A null or empty id means the window is not persisted, so nothing is looked up.
            if (string.IsNullOrEmpty(windowId))
                return null;

            WindowLayoutsHolder holder = LocalServicesHelper.LocalSettingsService.LoadSettings<WindowLayoutsHolder>();
            return holder != null ? holder.GetWindow(windowId): null;
        }

        public static void SaveSizeAndPosition(
            string windowId,
            double left,
            double top,
            double width,
            double height,
            double restoreWidth,
            double restoreHeight,
            SilverWindowState windowState
            )
        {
            if (string.IsNullOrEmpty(windowId))
                return;

            // The holder is loaded before saving so the other windows' entries survive, because
            // the whole holder is written back.
            WindowLayoutsHolder holder = LocalServicesHelper.LocalSettingsService.LoadSettings<WindowLayoutsHolder>()
                ?? new WindowLayoutsHolder();

            holder.StoreWindow(
                windowId,
                left,
                top,
                width,
                height,
                restoreWidth,
                restoreHeight,
                windowState
                );

            LocalServicesHelper.LocalSettingsService.SaveSettings(holder);
        }
    }
}
