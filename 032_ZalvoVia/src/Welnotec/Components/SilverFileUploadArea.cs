/*
 * Defines a variant of the file upload component with all of its behavior. It hides the button
 * type, full size and key-trigger settings from the designer, and ShowKeyTriggers is fixed to
 * false.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage;
using NorbeTix.UI.Core.FormDesignerModel;

namespace Welnotec.Components
{
    public class SilverFileUploadArea : SilverFileUpload
    {
        /// <summary>
        /// Overridden only to attach PropertyHidden; get and set go straight to the base property.
        /// </summary>
        [PropertyHidden]
        public override FileUploadButtonType ButtonType
        {
            get { return base.ButtonType; }
            set { base.ButtonType = value; }
        }

        [PropertyHidden]
        public override bool ShowKeyTriggers => false;

        [PropertyHidden]
        public override bool UseFullSize
        {
            get => base.UseFullSize;
            set => base.UseFullSize = value;
        }
    }
}
