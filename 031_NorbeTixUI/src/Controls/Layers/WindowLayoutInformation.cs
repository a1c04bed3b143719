/*
 * Holds one window's identifier, position, size, restore size and window state as plain settable
 * values; the class and every property carry the Writable attributes from the configuration
 * storage namespace.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace NorbeTix.UI.Controls.Layers
{
    [Writable]
    public sealed class WindowLayoutInformation
    {
        [WritableValue]
        public string WindowId { get; set; }

        [WritableValue]
        public double Left { get; set; }

        [WritableValue]
        public double Top { get; set; }

        [WritableValue]
        public double Width { get; set; }

        [WritableValue]
        public double Height { get; set; }

        [WritableValue]
        public double RestoreSizeWidth { get; set; }

        [WritableValue]
        public double RestoreSizeHeight { get; set; }

        /// <summary>
        /// The state is kept as a plain int, so any reader must map the number back to a state
        /// itself.
        /// </summary>
        [WritableValue]
        public int WindowState { get; set; }
    }
}
