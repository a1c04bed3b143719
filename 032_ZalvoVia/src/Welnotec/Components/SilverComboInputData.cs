/*
 * Describes one input of the flow behind a flow-sourced SilverCombo: which flow input it fills
 * (DataType, DataName, list and null flags, bundled as Data) and where its value comes from
 * (SourceType plus FormDataName or FormInputName). GetValue resolves the value at run time from
 * typed text or from one of two dictionaries. FormDataNameBasedOnInputType picks the name that
 * SilverCombo.DependentDataNames collects. The SourceType, FormDataName and FormInputName setters
 * skip notification when the value is unchanged.
 */
using System.Collections.Generic;
using System.ComponentModel;

namespace Welnotec.Components
{
	[TorveNor.Design.ConfigurationStorage.Attributes.Writable]
	public class SilverComboInputData : INotifyPropertyChanged
	{
		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		[TorveNor.Design.Properties.PropertyHidden]
		public TorveNor.Design.Flow.Mapping.DecisionsType DataType { get; set; }
		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		[TorveNor.Design.Properties.PropertyHidden]
		public string DataName { get; set; }
		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		[TorveNor.Design.Properties.PropertyHidden]
		public bool DataIsList { get; set; }
		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		[TorveNor.Design.Properties.PropertyHidden]
		public bool DataCanBeNull { get; set; }

		[TorveNor.Design.Properties.PropertyHidden]
		public TorveNor.Design.Flow.Mapping.DataDescription Data
		{
			get
			{
				// Returns null whenever DataType is null, even if a name is set; otherwise a new
				// DataDescription is built on each read from the four stored fields.
				return this.DataType == null ? null : new TorveNor.Design.Flow.Mapping.DataDescription(this.DataType, this.DataName, this.DataIsList, this.DataCanBeNull);
			}
			set
			{
				// Assigning null clears all four fields to null, null, false and false. Only
				// InputName is notified, because it is derived from DataName.
				this.DataType = value == null ? null : value.Type;
				this.DataName = value == null ? null : value.Name;
				this.DataIsList = value != null && value.IsList;
				this.DataCanBeNull = value != null && value.CanBeNull;
				this.OnPropertyChanged("InputName");
			}
		}
		[TorveNor.Design.Properties.Attributes.ReadonlyEditor]
		[TorveNor.Design.Properties.PropertyClassification(10, "Flow Input Name", "Flow Input")]
		public string InputName { get { return string.IsNullOrWhiteSpace(this.DataName) ? "[not set]" : this.DataName; } set { } }
		[TorveNor.Design.Properties.Attributes.ReadonlyEditor]
		[TorveNor.Design.Properties.PropertyClassification(20, "Is List", "Flow Input")]
		public bool InputIsList { get { return this.DataIsList; } set { } }

		/// <summary>
		/// New entries default to TypedInText, so they count toward IsUsingTypingTextInFlowInput
		/// until changed.
		/// </summary>
		private SilverComboInputDataType sourceType = SilverComboInputDataType.TypedInText;
		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		[TorveNor.Design.Properties.PropertyClassification(10, "Source Type", "Source")]
		public SilverComboInputDataType SourceType
		{
			get { return this.sourceType; }
			set
			{
				if (this.sourceType == value) return;
				this.sourceType = value;
				this.OnPropertyChanged("SourceType");
				this.OnPropertyChanged("HideFormData");
			}
		}

		private string formDataName;
		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		[TorveNor.Design.Properties.PropertyClassification(20, "Form Data", "Source")]
		[TorveNor.Design.Properties.PropertyHiddenByValue("SourceType", Welnotec.Components.SilverComboInputDataType.CurrentFormData, false)]
		[TorveNor.Design.Properties.PropertyEditor("NorbeTix.UI.Forms.FormRuleDataSelectorEditor,Decisions.SL.UI, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null")]
		[TorveNor.Design.Properties.PropertyHiddenByValue("IsHTMLPortal", true, true)]
		public string FormDataName
		{
			get { return this.formDataName; }
			set
			{
				if (this.formDataName == value) return;
				this.formDataName = value;
				this.OnPropertyChanged("FormDataName");
			}
		}

		private string formInputName;
		[TorveNor.Design.ConfigurationStorage.Attributes.WritableValue]
		[TorveNor.Design.Properties.PropertyClassification(20, "Form Input", "Source")]
		[TorveNor.Design.Properties.PropertyHiddenByValue("SourceType", Welnotec.Components.SilverComboInputDataType.FormInput, false)]
		public string FormInputName
		{
			get { return this.formInputName; }
			set
			{
				if (this.formInputName == value) return;
				this.formInputName = value;
				this.OnPropertyChanged("FormInputName");
			}
		}

		[TorveNor.Design.Properties.PropertyHidden]
		public string FormDataNameBasedOnInputType
		{ get
			{
				// CurrentFormData maps to FormDataName and FormInput maps to FormInputName; any
				// other source type, including TypedInText, gives null.
				if (this.SourceType == SilverComboInputDataType.CurrentFormData) return this.FormDataName;
				else if (this.SourceType == SilverComboInputDataType.FormInput) return this.FormInputName;
				else return null;
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;
		private void OnPropertyChanged(string propertyName)
		{
			if (this.PropertyChanged != null) this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
		}

		public override string ToString()
		{
			// Produces text such as "Customer - FormInput", or "[not set] - TypedInText" for a new
			// entry.
			return string.Format("{0} - {1}", this.InputName, this.SourceType);
		}

		/// <summary>
		/// Returns null when the relevant dictionary is null, the configured name is blank, or the
		/// key is absent, so missing data never throws here.
		/// </summary>
		public object GetValue(Dictionary<string, object> CurrentFormData, Dictionary<string, object> FormData, string currentTypedInText)
		{
			// Typed text is returned as given, including null, without any lookup.
			if (this.sourceType == SilverComboInputDataType.TypedInText) return currentTypedInText;
			else if (this.sourceType == SilverComboInputDataType.CurrentFormData && FormData != null && !string.IsNullOrWhiteSpace(this.formDataName) && FormData.ContainsKey(this.formDataName))
			{
				return FormData[this.formDataName];
			}
			else if (this.sourceType == SilverComboInputDataType.FormInput && CurrentFormData != null && !string.IsNullOrWhiteSpace(this.formInputName) && CurrentFormData.ContainsKey(this.formInputName))
			{
				return CurrentFormData[this.formInputName];
			}
			else return null;
		}
	}
}
