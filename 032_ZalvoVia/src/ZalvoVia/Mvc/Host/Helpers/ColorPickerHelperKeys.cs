/*
 * Holds string constants, each ending in an underscore, named as event keys for color picker,
 * color dialog, color panel, gradient and brushes components.
 */
using Welnotec.Components.Page;

namespace ZalvoVia.Mvc.Host.Helpers
{
    public static class ColorPickerHelperKeys
    {
        public const string ColorPickerModelValueChangedEventKey = "ColorPickerModelValueChangedEvent_";
        public const string ColorDialogModelSuccessCallBackEventKey = "ColorDialogSuccessCallbackEvent_";
        public const string ColorPanelModelColorPanelColorSelectedEventKey = "ColorPanelColorSelectedEvent_";

        public const string ColorDialogModelTabChangedEventKey = "ColorPickerModelTabChangedEvent_";
        public const string GradientPanelColorChangedEventKey = "GradientPanelColorChangedEvent_";
        /// <summary>
        /// Its value equals ColorDialogModelSuccessCallBackEventKey, so the two constants produce
        /// identical strings wherever they are used.
        /// </summary>
        public const string GradientDialogModelSuccessCallBackEventKey = "ColorDialogSuccessCallbackEvent_";
        public const string BrushesPanelColorChangedEventKey = "BrushesPanelColorChangedEvent_";
    }
}
