/*
 * Two sealed types marked with the configuration storage's writable attributes: FormWithBackground
 * stores a form background id plus designer width and height, and BackgroundFormData carries just
 * those two sizes.
 */
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System;

namespace ZalvoVia.Mvc.Host.Models
{
    [Writable]
    public sealed class FormWithBackground
    {
        [WritableValue]
        public String FormBackgroundId { get; set; }

        [WritableValue]
        public double designerWidth { get; set; }
        [WritableValue]
        public double designerHeight { get; set; }

        public FormWithBackground ( string formBackgroundId, BackgroundFormData data ) {
            FormBackgroundId = formBackgroundId;
            // A null data argument leaves both sizes at their default of 0.
            if(data != null) {
                designerWidth = data.designerWidth;
                designerHeight = data.designerHeight;
            }
        }
    }

    [Writable]
    public sealed class BackgroundFormData
    {
        [WritableValue]
        public double designerWidth { get; set; }
        [WritableValue]
        public double designerHeight { get; set; }
    }
}
