/*
 * Holds the settings of an autocomplete box whose value is a string array, built on a list base
 * with a single output. The inherited DefaultValue, Items and StaticDefaultItem are overridden as
 * auto-properties, and the editable list lives in InputItems instead. Label styling, two CSS
 * classes and a watermark follow the same store-then-notify pattern as the other components.
 * GetDataNames adds one extra data name to the names from the base.
 */
using System.Collections.Generic;
using System.ComponentModel;
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace Welnotec.Components
{    
    [Writable]
    public class SilverAutoCompleteBox : ListSingleOutputDataContentBase<object, string[]>
    {

        #region Properties

        /// <summary>
        /// Each of these auto-property overrides keeps its own value and does not read or write the
        /// base member.
        /// </summary>
        [TorveNor.Design.Properties.PropertyHidden]
        public override string[] DefaultValue { get; set; }

        [PropertyHidden]
        public override string[] Items { get; set; }

        [WritableValue]
        [PropertyClassification(6, "List Items", new[] { "Data" }), PropertyHiddenByValue("StaticListItems", true, false)]
        public string[] InputItems
        {
            get { return inputItems; }
            set
            {
                // InputItems is stored apart from Items, and setting one leaves the other
                // unchanged.
                inputItems = value;
                OnPropertyChanged("InputItems");
            }
        }

        [PropertyHidden]
        public override bool StaticDefaultItem { get; set; }

        string[] inputItems;

        LabelAttributes labelAttributes;
        bool useFormFont = false;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Label Attributes", new[] { "View" })]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes LabelAttributes
        {
            // The result comes from GetLabelAttributes, which gets useFormFont and the stored
            // field by reference.
            get { return this.GetLabelAttributes(useFormFont, ref labelAttributes); }
            set
            {
                labelAttributes = value;
                OnPropertyChanged("LabelAttributes");
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", new[] { "View" })]
        public bool UseFormFont
        {
            get { return useFormFont; }
            set
            {
                // LabelAttributes is listed too because its getter depends on useFormFont.
                this.ChangeProperty(ref useFormFont, value, new[] { "UseFormFont", "LabelAttributes" });
            }
        }

        string textBoxCssClass;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "TextBox Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string TextBoxCssClass { get => textBoxCssClass; set { textBoxCssClass = value; OnPropertyChanged("TextBoxCssClass"); } }

        string dropDownListCssClass;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "DropDownList Css Class", new string[] { "View", "Css Classes" })]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
        public string DropDownListCssClass { get => dropDownListCssClass; set { dropDownListCssClass = value; OnPropertyChanged("DropDownListCssClass"); } }

        string waterMarkText = string.Empty;
        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Watermark", new[] { "View" })]
        public string WaterMarkText
        {
            get { return waterMarkText; }
            set
            {
                waterMarkText = value;
                OnPropertyChanged("WaterMarkText");
            }
        }

        [PropertyHidden]
        [ClientOption]
        public virtual string SelectedItemDataNameKey => "__selected" + ComponentId;
        
        #endregion

        /// <summary>
        /// The base names are copied into a new list and SelectedItemsDataName is appended last.
        /// This is a different member from SelectedItemDataNameKey. No duplicate check is made, so
        /// a base result ["a"] becomes ["a", SelectedItemsDataName].
        /// </summary>
        public override string[] GetDataNames()
        {
            var dataNames = new List<string>(base.GetDataNames());
            dataNames.Add(SelectedItemsDataName);
            return dataNames.ToArray();
        }
    }
}
