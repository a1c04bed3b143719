/*
 * Configures a designer combo box whose list comes from one of three sources named by the
 * ListInputSource string: static items, a data name, or a flow. Attributes on each property give
 * its persistence, designer category and editor, and which other property's value hides it.
 * Setters raise change notifications for the properties derived from them, so the designer
 * re-reads values such as StaticListItems, LabelAttributes and ShowAllowExternalValuesProperty.
 * For the flow source, FlowInputData holds the input mappings that IsUsingTypingTextInFlowInput
 * and DependentDataNames are computed from, and FlowId is reported as a data-flow usage by
 * GetElementUsages.
 */
using System.Linq;

namespace Welnotec.Components
{
	/// <summary>
	/// Welnotec combo box list control.
	/// </summary>
	public class SilverCombo: ListBase<object>, TorveNor.Design.IElementLinkProvider
	{
		private string listInputSource;
		private string flowOutputDataName;
		private string flowId;
		private bool isCaseSensitive;
		private NorbeTix.UI.Utilities.LabelAttributes labelAttributes;
		private string controlCssClass;
		private string textBoxCssClass;
		private string buttonCssClass;
		private string dropDownListCssClass;
		private bool useFormFont = false;

		/// <summary>
		/// Runs the base read first, then copies a stored value under the key DataName, the name of
		/// the obsolete property below, into SelectedItemDataName, so such configurations still
		/// fill the selected-item data name.
		/// </summary>
		public override void Read(TorveNor.Design.ConfigurationStorage.ReadStream stream)
		{
			base.Read(stream);

			if (stream.ContainsValue("DataName"))
			{
				this.SelectedItemDataName = stream.GetValue<string>("DataName");
			}
		}

		/// <summary>
		/// Stays null until assigned; the FlowInputData getter substitutes an empty array, so
		/// readers of that property never get null.
		/// </summary>
		private SilverComboInputData[] flowInputData = null;

		[TorveNor.Design.Properties.PropertyHidden]
		[System.Obsolete("Please use ListBase<T>.SelectedItemDataName instead.")]
		public string DataName
		{
			get { return this.SelectedItemDataName; }
			set { this.SelectedItemDataName = value; }
		}

		/// <summary>
		/// Compares against the enum member's name as an ordinary case-sensitive string, so
		/// ListInputSource must hold exactly "Flow" for this to be true.
		/// </summary>
		private bool IsFlowListInput
		{
			get { return this.ListInputSource == NorbeTix.UI.Utilities.ListInputTypeSource.Flow.ToString(); }
		}

		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		[TorveNor.Design.Properties.PropertyClassification(2, "List Input Source", "Input Data")]
		[TorveNor.Design.Properties.SelectStringEditor("InputTypeList", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
		[TorveNor.Design.Properties.RequiredProperty("You must select a list input source.")]
		public string ListInputSource
		{
			get { return listInputSource; }
			set
			{
				// StaticListItems, StaticDefaultItem and Type are handed to ChangeProperty along
				// with this property's name, because StaticListItems is derived from
				// ListInputSource and Type may be replaced just below.
				this.ChangeProperty(ref listInputSource, value, "ListInputSource", "StaticListItems", "StaticDefaultItem", "Type");

				// Choosing Static forces Type to a string type; switching to DataName or Flow
				// leaves whatever Type was already set.
				if (listInputSource == NorbeTix.UI.Utilities.ListInputTypeSource.Static.ToString())
				{
					this.Type = new TorveNor.Design.Flow.Mapping.QuameVex(typeof(string));
				}
			}
		}
		[TorveNor.Design.Properties.PropertyHidden]
		public string[] InputTypeList
		{
			// InputTypeList is the name given to the SelectStringEditor on ListInputSource, so its
			// dropdown offers the values built by GetListInputSource.
			get { return this.GetListInputSource(); }
		}

		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		[TorveNor.Design.Properties.PropertyClassification(0, "List Items DataName", "Input Data")]
		[TorveNor.Design.Properties.PropertyHiddenByValue("ListInputSource", "DataName", false)]
		[TorveNor.Design.Properties.PropertyEditor("Welnotec.Designers.Forms.Editors.FormDataPickerEditor, welnotec.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", "FormDataPickerEditor")]
		public override string InputDataName
		{
			get { return base.InputDataName; }
			set { base.InputDataName = value; }
		}
		[TorveNor.Design.Properties.PropertyClassification(0, "Type", "Input Data")]
		[TorveNor.Design.Properties.Attributes.DecisionsTypePickerEditor(true)]
		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		[TorveNor.Design.Properties.PropertyHiddenByValue("ListInputSource", "Static", true)]
		public override TorveNor.Design.Flow.Mapping.DecisionsType Type
		{
			get { return base.Type; }
			set
			{
				// After the base stores the value, several names are notified;
				// ShowAllowExternalValuesProperty and AllowExternalValuesToBeSelected both read
				// Type, so they must be re-read whenever it changes.
				base.Type = value;

				this.OnPropertyChanged("Type");
				this.OnPropertyChanged("InputData");
				this.OnPropertyChanged("OutcomeScenarios");
				this.OnPropertyChanged("ShowDisplayMember");
				this.OnPropertyChanged("DisplayField");
				this.OnPropertyChanged("ShowAllowExternalValuesProperty");
			}
		}

		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		[TorveNor.Design.Properties.PropertyClassification(3, "List Items", "Input Data")]
		[TorveNor.Design.Properties.PropertyHiddenByValue("ListInputSource", "Static", false)]
		public override string[] Items
		{
			get { return base.Items; }
			set { base.Items = value; }
		}

		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		[TorveNor.Design.Properties.PropertyClassification(1, "Display Field", "Input Data")]
		[TorveNor.Design.Properties.PropertyHiddenByValue("ShowDisplayMember", false, true)]
		[TorveNor.Design.Properties.PropertyHiddenByValue("ListInputSource", "Static", true)]
		[TorveNor.Design.Properties.SelectStringEditor("Fields", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
		public override string DisplayField
		{
			get { return base.DisplayField; }
			set { base.DisplayField = value; }
		}

		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		[TorveNor.Design.Properties.PropertyClassification(2, "Flow Output DataName", "Input Data")]
		[TorveNor.Design.Properties.PropertyHiddenByValue("ListInputSource", "Flow", false)]
		public string FlowOutputDataName
		{
			get { return this.flowOutputDataName; }
			set { this.ChangeProperty(ref flowOutputDataName, value, "FlowOutputDataName"); }
		}
		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		[TorveNor.Design.Properties.PropertyClassification(3, "Flow ID", "Input Data")]
		[TorveNor.Design.Properties.PropertyHiddenByValue("ListInputSource", "Flow", false)]
		[TorveNor.Design.Properties.Attributes.ElementRegistrationPickerEditor(TorveNor.ServiceLayer.Services.ConfigurationStorage.ElementType.Flow)]
		public string FlowId
		{
			get { return this.flowId; }
			set
			{
				// Stored directly rather than through ChangeProperty, so a notification is raised
				// even when the value is unchanged; GetElementUsages reads this field.
				this.flowId = value;
				this.OnPropertyChanged("FlowId");
			}
		}
		[TorveNor.Design.Properties.PropertyHidden(true)]
		public override bool StaticListItems
		{
			// Derived from ListInputSource rather than stored. The setter only acts on true, so
			// assigning false leaves the source unchanged.
			get { return this.ListInputSource == NorbeTix.UI.Utilities.ListInputTypeSource.Static.ToString(); }
			set
			{
				if (value)
					this.ListInputSource = NorbeTix.UI.Utilities.ListInputTypeSource.Static.ToString();
			}
		}
		
		/// <summary>
		/// Builds the source names offered in the designer. When HideStaticListItems is true the
		/// result is [DataName, Flow]; otherwise it is [Static, DataName, Flow], in that order.
		/// </summary>
		private string[] GetListInputSource()
		{
			System.Collections.Generic.List<string> sources = new System.Collections.Generic.List<string>();
			if (this.HideStaticListItems)
			{
				sources.Add(NorbeTix.UI.Utilities.ListInputTypeSource.DataName.ToString());
				sources.Add(NorbeTix.UI.Utilities.ListInputTypeSource.Flow.ToString());
			}
			else
			{
				sources.Add(NorbeTix.UI.Utilities.ListInputTypeSource.Static.ToString());
				sources.Add(NorbeTix.UI.Utilities.ListInputTypeSource.DataName.ToString());
				sources.Add(NorbeTix.UI.Utilities.ListInputTypeSource.Flow.ToString());
			}
			return sources.ToArray();
		}

		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		[TorveNor.Design.Properties.PropertyHiddenByValue("ListInputSource", "Flow", false)]
		[TorveNor.Design.Properties.PropertyClassification(4, "Flow Input Data", "Input Data")]
		[TorveNor.Design.Properties.LinkArrayEditor(disableAdd: false, disableDelete: false)]
		public SilverComboInputData[] FlowInputData
		{
			get 
			{
				// Setting null is allowed; each read while the field is null returns a new empty
				// array.
				return this.flowInputData ?? new SilverComboInputData[0];
			}
			set
			{
				this.flowInputData = value;
				this.OnPropertyChanged("FlowInputData");
			}
		}

		[TorveNor.Design.Properties.PropertyHidden]
		public override bool SupportsValidationRules
		{
			get { return true; }
		}

		[ClientOption]
		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		[TorveNor.Design.Properties.PropertyClassification(20, "Label Attributes", "View")]
		[TorveNor.Design.Properties.PropertyHiddenByValue("UseFormFont", true, true)]
		public NorbeTix.UI.Utilities.LabelAttributes LabelAttributes
		{
			// The field is passed by ref together with useFormFont, so the call to
			// GetLabelAttributes can replace the stored attributes while returning them.
			get { return this.GetLabelAttributes(this.useFormFont, ref labelAttributes); }
			set
			{
				this.labelAttributes = value;
				this.OnPropertyChanged("LabelAttributes");
			}
		}

		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		[TorveNor.Design.Properties.PropertyClassification(15, "Use Form Font", "View")]
		public bool UseFormFont
		{
			get { return this.useFormFont; }
			// LabelAttributes is listed as a dependent name because its getter reads useFormFont.
			set { this.ChangeProperty(ref this.useFormFont, value, "UseFormFont", "LabelAttributes"); }
		}
		private bool keepSelected = false;

		[TorveNor.Design.Properties.PropertyClassification(10, "Initial Text Not Restricted to List", "Behavior")]
		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		public bool KeepSelectedOnSourceChanged
		{
			get { return this.keepSelected; }
			set { this.ChangeProperty(ref keepSelected, value, "KeepSelectedOnSourceChanged"); }
		}

		[ClientOption]
		[TorveNor.Design.Properties.PropertyClassification(20, "Case Sensitive Search", "Behavior")]
		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		public bool IsCaseSensitive
		{
			get { return this.isCaseSensitive; }
			set { this.ChangeProperty(ref this.isCaseSensitive, value, "IsCaseSensitive"); }
		}

		public TorveNor.Design.ElementUsageData[] GetElementUsages()
		{
			// Returns null, not an empty array, when FlowId is null, empty or whitespace;
			// otherwise it returns exactly one usage that points at FlowId with the DataFlow role.
			if (string.IsNullOrWhiteSpace(this.FlowId)) return null;
			return new TorveNor.Design.ElementUsageData[] { new TorveNor.Design.ElementUsageData() { ToEntityId = this.FlowId, Role = TorveNor.Design.ElementUsageRole.DataFlow } };
		}
		[ClientOption]
		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		[TorveNor.Design.Properties.PropertyClassification(-6, "Control Css Class", "View", "Css Classes")]
		[TorveNor.Design.Properties.SelectStringEditor("CssClassList", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
		public string ControlCssClass
		{
			get { return controlCssClass; }
			set
			{
				this.controlCssClass = value;
				this.OnPropertyChanged("ControlCssClass");
			}
		}

		[ClientOption]
		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		[TorveNor.Design.Properties.PropertyClassification(-5, "TextBox Css Class", "View", "Css Classes")]
		[TorveNor.Design.Properties.SelectStringEditor("CssClassList", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
		public string TextBoxCssClass
		{
			get { return textBoxCssClass; }
			set
			{
				this.textBoxCssClass = value;
				this.OnPropertyChanged("TextBoxCssClass");
			}
		}

		[ClientOption]
		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		[TorveNor.Design.Properties.PropertyClassification(-5, "Button Css Class", "View", "Css Classes")]
		[TorveNor.Design.Properties.SelectStringEditor("CssClassList", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
		public string ButtonCssClass
		{
			get { return buttonCssClass; }
			set
			{
				this.buttonCssClass = value;
				this.OnPropertyChanged("ButtonCssClass");
			}
		}
		
		[ClientOption]
		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		[TorveNor.Design.Properties.PropertyClassification(-5, "DropDownList Css Class", "View", "Css Classes")]
		[TorveNor.Design.Properties.SelectStringEditor("CssClassList", TorveNor.Design.Properties.SelectStringEditorType.DropdownList, true)]
		public string DropDownListCssClass
		{
			get { return dropDownListCssClass; }
			set
			{
				this.dropDownListCssClass = value;
				this.OnPropertyChanged("DropDownListCssClass");
			}
		}
		
		[TorveNor.Design.Properties.PropertyHidden()]
		public override string CssClass
		{
			// A plain auto-property hidden from the designer; the styling that is shown goes
			// through the four separate Css class properties above.
			get;
			set;
		}

		[ClientOption]
		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		[TorveNor.Design.Properties.PropertyClassification(20, "Watermark", "View")]
		public string WatermarkText
		{
			get { return this.watermarkText; }
			set { this.ChangeProperty(ref this.watermarkText, value, "WatermarkText"); }
		}
		/// <summary>
		/// Starts as an empty string rather than null.
		/// </summary>
		private string watermarkText = string.Empty;

		[TorveNor.Design.Properties.PropertyHidden]
		[ClientOption]
		public bool IsUsingTypingTextInFlowInput
		{
			// True only when the source is Flow and at least one input entry takes its value from
			// TypedInText.
			get { return IsFlowListInput && (this.FlowInputData ?? new SilverComboInputData[0]).Any(scid => scid.SourceType == SilverComboInputDataType.TypedInText); }
		}

		[TorveNor.Design.Properties.PropertyHidden]
		[ClientOption]
		public string[] DependentDataNames
		{
			// Gives the form data name of every input that is not TypedInText, e.g. entries
			// [TypedInText, CurrentFormData "Customer", FormInput "Qty"] give ["Customer", "Qty"];
			// an entry whose name is unset contributes a null element.
			get { return (this.FlowInputData ?? new SilverComboInputData[0]).Where(scid => scid.SourceType != SilverComboInputDataType.TypedInText).Select(scid => scid.FormDataNameBasedOnInputType).ToArray(); }
		}

		/// <summary>
		/// The WritableValue attribute is on this private field, not on the public property below,
		/// so this field is what gets persisted.
		/// </summary>
		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		private bool allowExternalValuesToBeSelected = false;

		[TorveNor.Design.Properties.PropertyHidden]
		public bool ShowAllowExternalValuesProperty { get => this.Type?.GetTypeName() == typeof(string).ToString(); }

		[ClientOption]
		[TorveNor.Design.Properties.PropertyHiddenByValue("ShowAllowExternalValuesProperty", false, true )]
		[TorveNor.Design.Properties.PropertyClassification(21, "Allow external values to be selected.", "Output Data")]
		public bool AllowExternalValuesToBeSelected
		{
			// The stored flag is combined with ShowAllowExternalValuesProperty, so a stored true
			// reads as false while Type is not string, and reads as true again once Type is
			// string, because the field itself is never cleared.
			get { return ShowAllowExternalValuesProperty && allowExternalValuesToBeSelected; }
			set { this.allowExternalValuesToBeSelected = value;
				OnPropertyChanged("AllowExternalValuesToBeSelected");
			}
		}
	}
}
