/*
 * Two shapes marked with the configuration-storage Writable attributes. BackgroundFormData carries
 * designer width and height, and FormWithBackground pairs a background id with those two values.
 */
using System.Web;
using TorveNor.Design.ConfigurationStorage.Attributes;
namespace ZalvoVia.Mvc.Host.Models
{
    [Writable]
    public sealed class FormWithBackground
    {
        public FormWithBackground(string formBackgroundId, BackgroundFormData data)
        {
            this.FormBackgroundId = formBackgroundId;
            // A null data argument leaves both dimensions at 0, while the id is always set.
            if (data != null)
            {
                this.designerWidth = data.designerWidth;
                this.designerHeight = data.designerHeight;
            }
        }

        [WritableValue]
        public string FormBackgroundId
        {
            get;
            set;
        }

        [WritableValue]
        public double designerWidth
        {
            get;
            set;
        }

        [WritableValue]
        public double designerHeight
        {
            get;
            set;
        }
    }

    [Writable]
    public sealed class BackgroundFormData
    {
        [WritableValue]
        public double designerWidth
        {
            get;
            set;
        }

        [WritableValue]
        public double designerHeight
        {
            get;
            set;
        }
    }
}
