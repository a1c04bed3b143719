/*
 * Describes a list form component that shows its items as links and sends the user down one
 * outcome path when an item is picked. Loading runs in two steps. Read only holds values found
 * under older keys. ReadComplete, from IReadComplete, then pushes those values through the current
 * properties and types the items as string when legacy data was found and no Type is set. The
 * outcome lists are derived in code rather than stored: the required list is the single
 * OutcomePathName, the optional list is always empty, and the component is output only with single
 * selection. The other properties are view options announced through OnPropertyChanged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using NorbeTix.UI.Forms;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Flow.Mapping;

using NorbeTix.UI.Utilities;

using System.Web.Mvc;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using TorveNor.Design.Flow.CoreSteps.DataManipulation;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.Design.Flow;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Utilities;


namespace Welnotec.Components
{
    /// <summary>
    /// An input form control that displays provided options as links. On selection it takes the user to a distinct outcome.
    /// </summary>
	public class SilverLinkList : ListBase<object>, IReadComplete, NorbeTix.UI.Core.FormDesignerModel.ISilverFormOutcomePathProvider
    {
        /// <summary>
        /// Stored outcome path name. Null or empty means OutcomePathName falls back to the
        /// component name.
        /// </summary>
        private string outcomePathName;
        private bool showLinks = true;
        private string linkTitle = "Select";
        /// <summary>
        /// The old* fields hold values found under legacy keys during Read. Null means the key was
        /// absent, and ReadComplete uses this to decide what to apply.
        /// </summary>
        private string[] oldItems = null;
        private string oldInputDataName = null;
        private string oldSelectedItemDataName = null;
        private bool richTextFormatting;
        /// <summary>
        /// Defaults: a new component has a transparent background, no border, a border thickness of
        /// 1, and links shown with the title Select.
        /// </summary>
        private bool transparentBackground = true;
        private bool noBorder = true;
        private double borderThicknessValue = 1;
        private NorbeTix.UI.Utilities.LabelAttributes labelAttributes;
        private bool useFormFont = false;

        #region PropertyAccess

        /// <summary>
        /// Values under the older keys Datas, DataName and SelectedItemsDataName are only held in
        /// fields here. Applying them is left to ReadComplete, after the rest of the component has
        /// been read.
        /// </summary>
        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            if (stream.ContainsValue("Datas"))
            {
                // A null value becomes an empty array, so a present Datas key still counts as
                // legacy storage in ReadComplete.
                oldItems = stream.GetValue<string[]>("Datas") ?? new string[0];
            }
            if (stream.ContainsValue("DataName"))
            {
                oldInputDataName = stream.GetValue<string>("DataName", base.InputDataName);
            }
            if (stream.ContainsValue("SelectedItemsDataName"))
            {
                oldSelectedItemDataName = stream.GetValue<string>("SelectedItemsDataName", this.SelectedItemDataName);
            }
        }

        void IReadComplete.ReadComplete()
        {
            //HACK: A long running issue with this component is that it migrated from previous versions where it saved lots and lots of things in the property bag itself.
            //The storage compression library cannot handle those properties, and just ignores them, and then never saves again.
            //Because of that, we end up having lots of legacy things here in the read complete. At some point, this legacy property bag saving was removed from the Form Designer, 
            //but it is kind of tricky, since those options are still important. 
            bool hasOldPropertyBagStorage = false;
            // Each legacy value found is assigned through its public property so that setter logic
            // runs. The flag records whether at least one value was present.
            if (this.oldItems != null)
            {
                this.Items = this.oldItems;
                hasOldPropertyBagStorage = true;
            }
            if (this.oldInputDataName != null)
            {
                this.InputDataName = this.oldInputDataName;
                hasOldPropertyBagStorage = true;
            }
            if (this.oldSelectedItemDataName != null)
            {
                this.SelectedItemDataName = this.oldSelectedItemDataName;
                hasOldPropertyBagStorage = true;
            }
            // When any legacy value was applied and no Type was read, the items are typed as
            // string. A Type that already exists is kept.
            if (hasOldPropertyBagStorage && this.Type == null)
            {
                Type = new QuameVex(typeof(string));
            }
            this.OptionalOnOutputs = new string[0];
            
            if (String.IsNullOrWhiteSpace(this.outcomePathName))
                this.RequiredOnOutputs = new string[0];
            else this.RequiredOnOutputs = new string[] { this.outcomePathName };
        }

        /// <summary>
        /// Always single select: picking one item leads down the one outcome path.
        /// </summary>
        public override OutputSelectionType GetOutputType()
        {
            return OutputSelectionType.SingleSelect;
        }

        #endregion
        #region Output only
        [PropertyHidden]
        public override string[] RequiredOnOutputs
        {
            get
            {
                // Derived from OutcomePathName rather than stored; the setter discards input.
                // Example: with no stored name and ComponentName Pick, this yields [Pick]. When
                // both names are blank, it yields an empty array.
                string path = this.OutcomePathName;
                return String.IsNullOrWhiteSpace(path) ? new string[0] : new[] { path };
            }
            set
            {

            }
        }

        [PropertyHidden]
        public override String[] OptionalOnOutputs
        {
            get
            {
                // Always empty; the setter discards input.
                return new string[0];
            }
            set
            {

            }
        }

        [PropertyHidden]
        public override string[] NotUsedOnOutputs
        {
            get
            {
                // Overridden only to add PropertyHidden; reading and writing go straight to the
                // base.
                return base.NotUsedOnOutputs;
            }
            set
            {
                base.NotUsedOnOutputs = value;
            }
        }

        [PropertyHidden]
        public override bool OutputOnly
        {
            get
            {
                // Fixed to true, and assignments are ignored.
                return true;
            }
            set
            {

            }
        }

        [PropertyHidden]
        public override bool StaticDefaultItem
        {
            get
            {
                // Fixed to false, and assignments are ignored.
                return false;
            }
            set
            {

            }
        }

        [WritableValue]
        [PropertyClassification(4, "Outcome Path Name", new string[] { "Data" })]
        [OutcomePathNameValidation]
        [ClientOption]
        public String OutcomePathName
        {
            get
            {
                // Falls back to ComponentName when nothing is stored, so renaming the component
                // also renames its outcome path until a name is set here. A whitespace-only stored
                // name is returned unchanged.
                if (String.IsNullOrEmpty(this.outcomePathName))
                    return this.ComponentName;
                return outcomePathName;
            }
            set
            {
                // RequiredOnOutputs is named in the change because its getter is built from this
                // value.
                this.ChangeProperty(ref outcomePathName, value, nameof(OutcomePathName), nameof(RequiredOnOutputs));
            }
        }

        #endregion

        #region Properties

        /// <summary>
        /// Defines if we are to show links on the component instead of text.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(10, "Show Links", new string[] { "Data" })]
        public bool ShowLinks
        {
            get
            {
                return this.showLinks;
            }
            set
            {
                this.showLinks = value;
                OnPropertyChanged("ShowLinks");
            }
        }

        /// <summary>
        /// Title for the link that appears when ShowLinks is selected.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(11, "Link Title", new string[] { "Data" })]
        [PropertyHiddenByValue("ShowLinks", true, false)]
        public string LinkTitle
        {
            get
            {
                return this.linkTitle;
            }
            set
            {
                this.linkTitle = value;
                OnPropertyChanged("LinkTitle");
            }
        }

        [ClientOption]
        [PropertyClassification(12, "Rich Text Formatting", new[] { "Data" })]
        [WritableValue]
        [PropertyHidden]
        public bool RichTextFormatting
        {
            get { return this.richTextFormatting; }
            set
            {
                this.richTextFormatting = value;
                base.OnPropertyChanged("RichTextFormatting");
            }
        }

        [ClientOption]
        [PropertyClassification(0, "Transparent", new string[] { "View", "Background" })]
        [WritableValue]
        public bool TransparentBackground
        {
            get { return transparentBackground; }
            set { transparentBackground = value; base.OnPropertyChanged("TransparentBackground"); }
        }

        [ClientOption]
        [PropertyClassification(1, "No Border", new string[] { "View", "Border" })]
        [WritableValue]
        public bool NoBorder
        {
            get { return noBorder; }
            set { noBorder = value; base.OnPropertyChanged("NoBorder"); }
        }

        [ClientOption]
        [PropertyClassification(2, "Border Thickness", new string[] { "View", "Border" })]
        [PropertyHiddenByValue("NoBorder", true, true)]
        [WritableValue]
        public double BorderThicknessValue
        {
            get { return borderThicknessValue; }
            set { borderThicknessValue = value; base.OnPropertyChanged("BorderThicknessValue"); }
        }

        /// <summary>
        /// The Label Attributes to use for this component
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(20, "Label Attributes", new string[] { "View" })]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        public LabelAttributes LabelAttributes
        {
            get
            {
                return GetLabelAttributes(this.useFormFont, ref this.labelAttributes);
            }
            set
            {
                // Stored as given; unlike some sibling components, null is not replaced here.
                this.labelAttributes = value;
                OnPropertyChanged("LabelAttributes");
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", new string[] { "View" })]
        public bool UseFormFont
        {
            get
            {
                return this.useFormFont;
            }
            set
            {
                // Both names are passed so that LabelAttributes, whose visibility depends on this
                // value, is included in the change.
                var changes = this.ChangeProperty(ref this.useFormFont, value, nameof(UseFormFont), nameof(LabelAttributes));
            }
        }

        /// <summary>
        /// Provides possible outcome paths.
        /// </summary>
        public string[] PossibleOutcomeNames
        {
            get
            {
                // Offers the same single path as RequiredOnOutputs, but tested with IsNullOrEmpty.
                // A whitespace-only stored name still gives one entry here while RequiredOnOutputs
                // gives none.
                if (String.IsNullOrEmpty(this.OutcomePathName))
                    return new string[0];
                return new string[] { this.OutcomePathName };
            }
        }

        private string linkCssClass;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-5, "Link Css Class", new string[] { "View" })]
        [TorveNor.Design.Properties.SelectStringEditor("CssClassList", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
        [PropertyHiddenByValue("ShowLinks", true, false)]
        public string LinkCssClass
        {
            get { return linkCssClass; }
            set
            {
                linkCssClass = value;
                OnPropertyChanged("LinkCssClass");
            }
        }

        private string itemTextCssClass;

        [ClientOption]
        [WritableValue]
        [PropertyClassification(-6, "Item Text Css Class", new string[] { "View" })]
        [TorveNor.Design.Properties.SelectStringEditor("CssClassList", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
        public string ItemTextCssClass
        {
            get { return itemTextCssClass; }
            set
            {
                itemTextCssClass = value;
                OnPropertyChanged("ItemTextCssClass");
            }
        }

        #endregion
    }
}
