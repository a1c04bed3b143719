/*
 * Sortable checkbox list component built on ListBase, and it always reports multiple selection.
 * Read accepts the older saved key SelectedItemsDataName and copies it into the base's
 * SelectedItemDataName. The obsolete SelectedItemsDataName property forwards both reads and writes
 * to that same base property, so the old and new names always hold one value. Label attributes
 * come from GetLabelAttributes driven by the UseFormFont flag, and changing that flag also
 * announces LabelAttributes. The other members are view settings that store a value and raise a
 * change notification.
 */
using System;

namespace Welnotec.Components
{
    using NorbeTix.UI.Core.FormDesignerModel;

    using TorveNor;
    using TorveNor.Design.ConfigurationStorage.Attributes;
    using TorveNor.Design.Flow;
    using TorveNor.Design.Properties;
    using TorveNor.ServiceLayer;
    using TorveNor.ServiceLayer.Utilities;

    using NorbeTix.UI.Utilities;

    using TorveNor.Design.ConfigurationStorage;
    using TorveNor.Design.Properties.Attributes;
    using TorveNor.Design.Form;
    using TorveNor.Design;
    using TorveNor.Utilities.validation.Rules;
    using Newtonsoft.Json;

    public class SilverSortableCheckBoxList : ListBase<object>
    {
        private bool useFormFont = false;
        private LabelAttributes labelAttributes;
        private bool transparentBackground = false;
        /// <summary>
        /// The border is off by default, and the thickness defaults to 1.
        /// </summary>
        private bool noBorder = true;
        private double borderThicknessValue = 1D;
        private bool showSearchBox;

        /// <summary>
        /// The base reads first, so a legacy key found afterwards overrides whatever the base set.
        /// When the key is absent, the base value is left untouched.
        /// </summary>
        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            if (stream.ContainsValue("SelectedItemsDataName"))
            {
                this.SelectedItemDataName = stream.GetValue<string>("SelectedItemsDataName");
            }
        }

        /// <summary>
        /// Has no field of its own. Both accessors go straight to ListBase's SelectedItemDataName.
        /// </summary>
        [PropertyHidden]
        [Obsolete("Please use ListBase<T>.SelectedItemDataName instead.")]
        public string SelectedItemsDataName
        {
            get
            {
                return SelectedItemDataName;
            }
            set
            {
                SelectedItemDataName = value;
            }
        }

        [WritableValue]
        [PropertyClassification(20, "Label Attributes", "View")]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        [ClientOption()]
        public LabelAttributes LabelAttributes
        {
            get
            {
                // The field is passed by ref so the helper can fill or replace the stored
                // attributes. The result depends on useFormFont.
                return this.GetLabelAttributes(this.useFormFont, ref this.labelAttributes);
            }
            set
            {
                // Null is stored as given here, unlike in SilverTextArea and SilverTextBlock,
                // which replace null with a new LabelAttributes.
                this.labelAttributes = value;
                this.OnPropertyChanged("LabelAttributes");
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", "View")]
        public bool UseFormFont
        {
            get
            {
                return this.useFormFont;
            }

            set
            {
                // Both names are passed so that listeners of LabelAttributes, whose getter reads
                // this flag, are told as well.
                this.ChangeProperty(ref this.useFormFont, value, "UseFormFont", "LabelAttributes");
            }
        }

        [PropertyClassification(0, "Transparent", "View", "Background")]
        [WritableValue]
        public bool TransparentBackground
        {
            get { return this.transparentBackground; }
            set { this.transparentBackground = value; OnPropertyChanged("TransparentBackground"); }
        }

        [PropertyClassification(1, "No Border", "View", "Border")]
        [WritableValue]
        public bool NoBorder
        {
            get { return this.noBorder; }
            set { this.noBorder = value; OnPropertyChanged("NoBorder"); }
        }

        [PropertyClassification(2, "Border Thickness", "View", "Border")]
        [PropertyHiddenByValue("NoBorder", true, true)]
        [WritableValue]
        public double BorderThicknessValue
        {
            get { return this.borderThicknessValue; }
            set { this.borderThicknessValue = value; OnPropertyChanged("BorderThicknessValue"); }
        }

        [ClientOption]
        [PropertyClassification(2, "Show Search Box", "View")]
        [WritableValue]
        public bool ShowSearchBox
        {
            get { return showSearchBox; }
            set { showSearchBox = value; OnPropertyChanged("ShowSearchBox"); }
        }
        /// <summary>
        /// checkBoxCssClass is the backing field of ContainerCssClass.
        /// </summary>
        private string checkBoxCssClass;
        private string itemTextCssClass;
        
        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Container Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public String ContainerCssClass
        {
            get => checkBoxCssClass;
            set
            {
                this.checkBoxCssClass = value;
                this.OnPropertyChanged("CheckBoxCssClass");
            }
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Item Text Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public String ItemTextCssClass
        {
            get => itemTextCssClass;
            set
            {
                this.itemTextCssClass = value;
                this.OnPropertyChanged("ItemTextCssClass");
            }
        }

        /// <summary>
        /// Fixed value: every instance reports multiple selection, and no setting on this class
        /// changes it.
        /// </summary>
        public override OutputSelectionType GetOutputType()
        {
            return OutputSelectionType.MultipleSelect;
        }
    }
}
