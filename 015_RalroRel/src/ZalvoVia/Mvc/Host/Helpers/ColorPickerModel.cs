/*
 * Holds the settings for a color picker view: the color, which picking modes are on, and its ids.
 * The parameterless constructor turns on all three modes, makes a 32-hex-digit instance id from a
 * new Guid, and builds the event name from that id. The second constructor chains to it, so both
 * ids and the event name exist before the parent id and color are set.
 */
using System;
using System.Web;
using NorbeTix.UI.Utilities;

namespace ZalvoVia.Mvc.Host.Helpers
{
    public class ColorPickerModel
    {
        public DesignerColor Color { get; set; }
        public string ParentInstanceId { get; set; }
        public string InstanceId { get; set; }
        public bool PickColor { get; set; }
        public bool PickGradient { get; set; }
        public bool PickBrush { get; set; }
        public bool ShowClearButton { get; set; }
        public string ValueChangedEventName = String.Empty;

        public ColorPickerModel()
        {
            PickGradient = PickBrush = PickColor = true;
            InstanceId = Guid.NewGuid().ToString().Replace("-", "");
            ValueChangedEventName = "ColorPickerModelValueChangedEvent_" + InstanceId.Replace("-", "");
        }

        public ColorPickerModel(string parentInstanceId, DesignerColor color) : this()
        {
            ParentInstanceId = parentInstanceId;
            this.Color = color;
        }
    }
}
