/*
 * Settings for one color picker. All three pick modes start enabled, and a hyphen-free GUID serves
 * as InstanceId and as the suffix of ValueChangedEventName, so each picker raises its own change
 * event. The second constructor also records the parent instance id and the starting color.
 */
using NorbeTix.UI.Utilities;
namespace ZalvoVia.Mvc.Host.Helpers
{
	public  class ColorPickerModel
	{
        public DesignerColor Color { get; set; }
        public string ParentInstanceId { get; set; }
        public string InstanceId { get; set; }
        public string ValueChangedEventName = string.Empty;

        public bool PickColor { get; set; }
        public bool PickGradient { get; set; }
        public bool PickBrush { get; set; }
        public bool ShowClearButton { get; set; }

        public ColorPickerModel()
        {
            PickGradient = PickBrush = PickColor = true;
            InstanceId = System.Guid.NewGuid().ToString().Replace("-","");
            ValueChangedEventName = "ColorPickerModelValueChangedEvent_" + InstanceId.Replace("-","");
        }
        public ColorPickerModel(string parentInstanceId, DesignerColor color)
            :this()
	    {
            ParentInstanceId = parentInstanceId;
            Color = color;
	    }
	}
}
