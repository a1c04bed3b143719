using System.Windows;
using NorbeTix.UI.Controls;

namespace NorbeTix.UI.Controls.Layers
{
    /// <summary>
    /// Group ids passed to ISilverLayerManager.AddLayer. The strings are matched exactly, so
    /// changing one separates it from existing callers.
    /// </summary>
    public static class KnownSilverLayerGroups
    {
        public const string WindowLayers = "Window"; // Normal window with browser window like titlebar stuff
        public const string NotificationLayers = "Notifications"; // Transient notification messages
        public const string DialogLayers = "Dialog"; // Modal dialogs like MessageBox

        public const string TopMostLayers = "TopMost";      // Topmost layer group - an example would be panels that slide out from the side or bottom of the screen
        public const string DisconnectLayers = "Disconnected"; // A pseudo-modal notification that some external service is down. Shows no matter what mode the designer is in (run or design)

        /// <summary>
        /// Unlike the other group names, this one is upper case and singular.
        /// </summary>
        public const string HintLayer = "HINTS"; // This layer will show info text over the rest of the designer. It is shown by hovering over small info icons
    }
}
