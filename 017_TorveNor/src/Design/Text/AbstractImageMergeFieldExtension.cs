/*
 * Base for merge field extensions that produce image bytes from the merge data pairs, with an
 * optional output size. Subclasses implement GetImage, while SetSize, Width and Height are stored
 * as writable values. Each of their setters raises a change notification so the property editor
 * can refresh.
 */
namespace TorveNor.Design.Text
{
    using TorveNor.ServiceLayer.Services.ContextData;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Properties;

    public abstract class AbstractImageMergeFieldExtension : AbstractMergeFieldExtension
    {
        public abstract byte[] GetImage(DataPair[] data);

        /// <summary>
        /// Off by default. Width and Height refer to this property by the string "SetSize" in their
        /// attributes, so that string must change if this property is renamed.
        /// </summary>
        private bool setSize = false;
        [WritableValue]
        [PropertyClassification(0, "Set Size", new string[] { "Image Properties" })]
        public bool SetSize
        {
            get
            {
                return this.setSize;
            }
            set
            {
                this.setSize = value;
                this.OnPropertyChanged("SetSize");
            }
        }

        /// <summary>
        /// The default size is 120 by 90 until the user enters other values.
        /// </summary>
        private int width = 120;
        [WritableValue]
        [PropertyHiddenByValue("SetSize", true)]
        [PropertyClassification(1, "Width", new string[] { "Image Properties" })]
        public int Width
        {
            get
            {
                return this.width;
            }
            set
            {
                this.width = value;
                this.OnPropertyChanged("Width");
            }
        }

        private int height = 90;
        [WritableValue]
        [PropertyHiddenByValue("SetSize", true)]
        [PropertyClassification(2, "Height", new string[] { "Image Properties" })]
        public int Height
        {
            get
            {
                return this.height;
            }
            set
            {
                this.height = value;
                this.OnPropertyChanged("Height");
            }
        }
    }
}
