/*
 * Describes a form list component whose display can switch between a list box and a radio button
 * list. The SelectedLookAndFeelOption string picks the mode. Once reading is complete, each change
 * swaps in a fresh look-and-feel provider and a fresh CSS class provider; when either is unset, a
 * list-box default is created on first read. The CSS provider is kept in step with CssClassList
 * through property-change events from the container's surface, attached when Container is set and
 * detached by Dispose. Most other members forward to the base list control only to carry
 * property-grid attributes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using NorbeTix.UI.Forms;
using System.ComponentModel;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased;
using TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.ListField;
using Welnotec.Components;
namespace TorveNor.Design.Form.ComponentData.Composite.ListControls
{
    public class CompositeList : BaseCompositeListControl<object>, ILookAndFeelBasedControl
    {
        /// <summary>
        /// Category for the display-mode, input-data and output-data properties below; INPUT_DATA
        /// and OUTPUT_DATA are passed as a further grouping argument to split that category in two.
        /// </summary>
        private const string LOOK_AND_FEEL_CATEGORY_NAME = "Look And Feel";
        private const string INPUT_DATA = "INPUT DATA";
        private const string OUTPUT_DATA = "OUTPUT DATA";

        /// <summary>
        /// Null means no display mode has been chosen yet, which the getter reports as "List Box".
        /// </summary>
        private string selectedLookAndFeelOption;
        /// <summary>
        /// Cached providers, filled on first read by their getters or replaced when the display
        /// mode changes after reading is complete.
        /// </summary>
        private BaseLookAndFeelProvider selectedLookAndFeel;
        private BaseLookAndFeelCssClassProvider selectedLookAndFeelCssClass;

        public CompositeList()
        {
            this.defaultComponentName = "List";
            this.ComponentName = "List";
            // Each new instance gets a fresh GUID as ComponentId, and that id is handed to every
            // look-and-feel provider this class builds.
            this.ComponentId = Guid.NewGuid().ToString();

            this.RequestedWidth = 200;
            this.RequestedHeight = 40;
        }

        /// <summary>
        /// Choices for the SelectStringEditor on SelectedLookAndFeelOption, which names this
        /// property by string; the entries must match the literals tested in GetLookAndFeelByOption
        /// and GetLookAndFeelCssClassByOption.
        /// </summary>
        public string[] LookAndFeelOptions => new[]
        {
            "List Box",
            "Radio Button List"
        };

        [WritableValue]
        [PropertyClassification(0, "Display As", LOOK_AND_FEEL_CATEGORY_NAME)]
        [SelectStringEditor("LookAndFeelOptions", SelectStringEditorType.DropdownList, required: true)]
        public string SelectedLookAndFeelOption
        {
            // Reports "List Box" while nothing is stored, which matches the list-box providers the
            // other getters create by default.
            get => this.selectedLookAndFeelOption ?? "List Box";
            set
            {
                // Assigning the current value again returns at once, so no change event is raised
                // and the providers are not rebuilt.
                if (this.selectedLookAndFeelOption == value)
                {
                    return;
                }
                // Null is turned into "List Box" through a recursive set. Example: with "Radio
                // Button List" stored, assigning null stores "List Box", raises the event and,
                // after reading, rebuilds list-box providers; the outer call then raises the event
                // a second time. With the field already null, the early return above fires first
                // and nothing happens.
                if (value == null)
                {
                    this.SelectedLookAndFeelOption = "List Box";
                    OnPropertyChanged(nameof(SelectedLookAndFeelOption));
                    return;
                }

                this.selectedLookAndFeelOption = value;
                OnPropertyChanged(nameof(SelectedLookAndFeelOption));

                // Reset to default on change
                if (this.isReadComplete)
                {
                    // Reached only when isReadComplete is true; before that the option is stored
                    // alone and the current providers stay as they are. Afterwards every real
                    // change discards the existing providers and their settings in favour of new
                    // defaults for the chosen mode.
                    this.SelectedLookAndFeel = this.GetLookAndFeelByOption(value);
                    this.SelectedLookAndFeelCssClass = this.GetLookAndFeelCssClassByOption(value);
                }
            }
        }

        [WritableValue]
        [EmbeddedEditor(HideTopCategory = true)]
        [PropertyClassification(1, "Selected", LOOK_AND_FEEL_CATEGORY_NAME)]
        [ClientOption]
        public BaseLookAndFeelProvider SelectedLookAndFeel
        {
            // Creates and caches a list-box provider on first read, so reads never return null;
            // assigning null makes the next read build a new default.
            get => this.selectedLookAndFeel
                   ?? (this.selectedLookAndFeel = new ListBoxLookAndFeelProvider(this.ComponentId));
            set
            {
                this.selectedLookAndFeel = value;
                OnPropertyChanged(nameof(this.SelectedLookAndFeel));
            }
        }

        /// <summary>
        /// Each call builds a new provider bound to ComponentId. Only the exact, case-sensitive
        /// text "Radio Button List" gives the radio variant; every other string, including null,
        /// gives a list box.
        /// </summary>
        private BaseLookAndFeelProvider GetLookAndFeelByOption(string option)
        {
            BaseLookAndFeelProvider lookAndFeelProvider;
            if (option == "Radio Button List")
            {
                lookAndFeelProvider = new RadioButtonListBoxLookAndFeelProvider(this.ComponentId);
            }
            else
            {
                lookAndFeelProvider = new ListBoxLookAndFeelProvider(this.ComponentId);
            }
            return lookAndFeelProvider;
        }

        /// <summary>
        /// LabelCssClass and ControlCssClass are overridden only to hide them in the property grid;
        /// their values stay in the base class.
        /// </summary>
        [PropertyHidden]
        public override string LabelCssClass
        {
            get => base.LabelCssClass;
            set => base.LabelCssClass = value;
        }

        [PropertyHidden]
        public override string ControlCssClass
        {
            get => base.ControlCssClass;
            set => base.ControlCssClass = value;
        }

        [WritableValue]
        [EmbeddedEditor(HideTopCategory = true)]
        [PropertyClassification(7, "Selected", "View")]
        [ClientOption]
        public BaseLookAndFeelCssClassProvider SelectedLookAndFeelCssClass
        {
            // Like SelectedLookAndFeel, defaults on first read to a list-box CSS provider seeded
            // with the current CssClassList.
            get => this.selectedLookAndFeelCssClass
                   ?? (this.selectedLookAndFeelCssClass = new ListBoxCssClassProvider(this.CssClassList));
            set
            {
                this.selectedLookAndFeelCssClass = value;
                // SetCssClassList reads the getter, so assigning null here immediately creates a
                // default list-box CSS provider rather than leaving the field empty.
                SetCssClassList();
                OnPropertyChanged(nameof(this.SelectedLookAndFeelCssClass));
            }
        }

        /// <summary>
        /// Same option mapping as GetLookAndFeelByOption, but the CSS providers are seeded with
        /// CssClassList instead of the component id.
        /// </summary>
        private BaseLookAndFeelCssClassProvider GetLookAndFeelCssClassByOption(string option)
        {
            BaseLookAndFeelCssClassProvider lookAndFeelProvider;
            if (option == "Radio Button List")
            {
                lookAndFeelProvider = new RadioButtonListBoxCssClassProvider(this.CssClassList);
            }
            else
            {
                lookAndFeelProvider = new ListBoxCssClassProvider(this.CssClassList);
            }
            return lookAndFeelProvider;
        }

        [PropertyHidden]
        public override IFormContainer Container
        {
            get => base.Container;
            set
            {
                base.Container = value;
                // Clearing the container stores null and attaches no handler.
                if (value == null)
                {
                    return;
                }

                // Only a surface that implements INotifyPropertyChanged can report CssClassList
                // changes; other surfaces get no handler.
                if (this.Container.Surface is INotifyPropertyChanged surface)
                {
                    // Removing before adding leaves a single subscription when the same surface is
                    // assigned more than once.
                    surface.PropertyChanged -= this.BaseCssClassList_PropertyChanged;
                    surface.PropertyChanged += this.BaseCssClassList_PropertyChanged;
                }
            }
        }

        private void SetCssClassList()
        {
            // Copies the component's current CssClassList onto the active CSS class provider so
            // the classes it offers match the component's.
            var selectedLookAndFeelCssClass = this.SelectedLookAndFeelCssClass;
            if (selectedLookAndFeelCssClass != null)
            {
                selectedLookAndFeelCssClass.CssClassList = this.CssClassList;
            }
        }

        /// <summary>
        /// Handler on the container surface: only a change whose property name is CssClassList
        /// refreshes the CSS provider, and every other property is ignored.
        /// </summary>
        public void BaseCssClassList_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == nameof(CssClassList))
            {
                this.SetCssClassList();
            }
        }

        /// <summary>
        /// This and the following overrides only forward to the base list control and serve to
        /// attach property-grid attributes. The PropertyHiddenByValue arguments tie each property's
        /// visibility to another property's value, here StaticListItems, so the data-bound settings
        /// and the static item settings appear as alternatives.
        /// </summary>
        [PropertyClassification(0, "List Items Data Name", LOOK_AND_FEEL_CATEGORY_NAME, INPUT_DATA)]
        [PropertyHiddenByValue("StaticListItems", true, hidden: true)]
        [FormDataPickerEditor(false)]
        [WritableValue]
        public override string InputDataName
        {
            get => base.InputDataName;
            set => base.InputDataName = value;
        }

        [PropertyClassification(0, "Type", LOOK_AND_FEEL_CATEGORY_NAME, INPUT_DATA)]
        [PropertyHiddenByValue("StaticListItems", true, hidden: true)]
        [DecisionsTypePickerEditor(true)]
        [WritableValue]
        public override Flow.Mapping.DecisionsType Type
        {
            get => base.Type;
            set => base.Type = value;
        }

        /// <summary>
        /// Visibility depends on two properties, ShowDisplayMember and StaticListItems.
        /// </summary>
        [PropertyClassification(1, "Display Field", LOOK_AND_FEEL_CATEGORY_NAME, INPUT_DATA)]
        [PropertyHiddenByValue("ShowDisplayMember", false, hidden: true)]
        [PropertyHiddenByValue("StaticListItems", true, hidden: true)]
        [SelectStringEditor("Fields", SelectStringEditorType.DropdownList, required: true)]
        [WritableValue]
        public override string DisplayField
        {
            get => base.DisplayField;
            set => base.DisplayField = value;
        }

        /// <summary>
        /// The static-items switch is itself hidden through HideStaticListItems and is also sent to
        /// the client.
        /// </summary>
        [PropertyClassification(2, "Static List Items", LOOK_AND_FEEL_CATEGORY_NAME, INPUT_DATA)]
        [PropertyHiddenByValue("HideStaticListItems", true, hidden: true)]
        [WritableValue]
        [ClientOption]
        public override bool StaticListItems
        {
            get => base.StaticListItems;
            set => base.StaticListItems = value;
        }

        /// <summary>
        /// Items and StaticDefaultItem use the opposite StaticListItems flag to the data-bound
        /// settings above; the Default Item editors below draw their choices from Items.
        /// </summary>
        [PropertyClassification(3, "List Items", LOOK_AND_FEEL_CATEGORY_NAME, INPUT_DATA)]
        [PropertyHiddenByValue("StaticListItems", true, hidden: false)]
        [WritableValue]
        [ClientOption]
        public override string[] Items
        {
            get => base.Items;

            set => base.Items = value;
        }

        [PropertyClassification(4, "Static Default Item(s)", LOOK_AND_FEEL_CATEGORY_NAME, INPUT_DATA)]
        [PropertyHiddenByValue("StaticListItems", true, hidden: false)]
        [WritableValue]
        public override bool StaticDefaultItem
        {
            get => base.StaticDefaultItem;
            set => base.StaticDefaultItem = value;
        }

        /// <summary>
        /// SelectedItems and SelectedItem share position 5 and the "Default Item" label but carry
        /// opposite hidden flags on IsSingleSelect, so the grid presents either a list of default
        /// items or a single dropdown choice.
        /// </summary>
        [WritableValue]
        [PropertyClassification(5, "Default Item", LOOK_AND_FEEL_CATEGORY_NAME, INPUT_DATA)]
        [PropertyHiddenByValue("IsSingleSelect", true, hidden: true)]
        [PropertyHiddenByValue("StaticDefaultItem", true, hidden: false)]
        [StringList("Items")]
        public override string[] SelectedItems
        {
            get => base.SelectedItems;
            set => base.SelectedItems = value;
        }

        [WritableValue]
        [PropertyClassification(5, "Default Item", LOOK_AND_FEEL_CATEGORY_NAME, INPUT_DATA)]
        [PropertyHiddenByValue("IsSingleSelect", true, hidden: false)]
        [PropertyHiddenByValue("StaticDefaultItem", true, hidden: false)]
        [SelectStringEditor("Items", SelectStringEditorType.DropdownList, required: true)]
        public override string SelectedItem
        {
            get => base.SelectedItem;
            set => base.SelectedItem = value;
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(7, "Override Required Message", LOOK_AND_FEEL_CATEGORY_NAME, INPUT_DATA)]
        public override bool OverrideRequiredMessage
        {
            get => base.OverrideRequiredMessage;
            set => base.OverrideRequiredMessage = value;
        }
        /// <summary>
        /// The attribute arguments make visibility follow OverrideRequiredMessage.
        /// </summary>
        [ClientOption]
        [WritableValue]
        [PropertyClassification(8, "Required Message", LOOK_AND_FEEL_CATEGORY_NAME, INPUT_DATA)]
        [PropertyHiddenByValue("OverrideRequiredMessage", true, false)]
        public override string RequiredMessage
        {
            get => base.RequiredMessage;
            set => base.RequiredMessage = value;
        }

        [PropertyClassification(1, "Selected Item(s) Data Name", LOOK_AND_FEEL_CATEGORY_NAME, OUTPUT_DATA)]
        [PropertyEditor("Silverdark.Designers.Forms.Editors.FormDataPickerEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
        [ClientOption]
        public override string SelectedItemDataName
        {
            get => base.SelectedItemDataName;
            set => base.SelectedItemDataName = value;
        }

        [PropertyClassification(2, "Output only", LOOK_AND_FEEL_CATEGORY_NAME, OUTPUT_DATA)]
        [WritableValue]
        public override bool OutputOnly
        {
            get => base.OutputOnly;
            set => base.OutputOnly = value;
        }

        /// <summary>
        /// Writable but hidden from the property grid.
        /// </summary>
        [PropertyHidden]
        [WritableValue]
        public override bool OutputSelectedMemberOnly
        {
            get => base.OutputSelectedMemberOnly;
            set => base.OutputSelectedMemberOnly = value;
        }

        /// <summary>
        /// When the active look-and-feel provider derives from BaseListLookAndFeelProvider, it
        /// decides the output selection type; any other provider falls back to the base rule.
        /// </summary>
        public override OutputSelectionType GetOutputType()
        {
            if (this.SelectedLookAndFeel is BaseListLookAndFeelProvider listBoxOutputOption)
            {
                return listBoxOutputOption.GetOutputType();
            }
            return base.GetOutputType();
        }

        /// <summary>
        /// Detaches the CssClassList handler from the current container's surface so the surface's
        /// event no longer references this instance. Container must be set when this is called.
        /// </summary>
        public void Dispose()
        {
            if (this.Container.Surface is INotifyPropertyChanged surface)
            {
                surface.PropertyChanged -= this.BaseCssClassList_PropertyChanged;
            }
        }

        /// <summary>
        /// Adds a fatal issue on top of the base checks when the output data name equals the input
        /// data name. The comparison is ordinal and case-sensitive, so "Items" and "items" pass.
        /// </summary>
        public override ValidationIssue[] GetValidationIssues()
        {
            var list = new List<ValidationIssue>(base.GetValidationIssues());
            if (this.SelectedItemDataName == this.InputDataName)
            {
                list.Add(new ValidationIssue(this, "'List Items Data Name' and 'Selected Item(s) Data Name' cannot be same", "", BreakLevel.Fatal, nameof(this.SelectedItemDataName)));
            }
            return list.ToArray();
        }

        public override string EditorWatermark => "Set Selected Item(s) Data Name And Label";
    }
}
