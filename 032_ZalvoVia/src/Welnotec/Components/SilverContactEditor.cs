/*
 * Configures a contact reference component whose contact comes either from a fixed ReferenceID or,
 * by default, from a form data value named by DataName. In data-name mode InputData declares one
 * string input under that name; a non-blank ReferenceID is reported as a Contact element usage
 * through GetElementUsages. ConsumeData accepts data without acting on it.
 */
using System.Collections.Generic;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor;
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace Welnotec.Components
{
	public class SilverContactEditor : ContentBase<object>, ISilverFormDataConsumer, IElementLinkProvider
	{
        [WritableValue]
        [PropertyClassification(0, "Reference ID from Data Name", new[] { "Data" })]
        public bool DataNameRequired
        {
            get { return this.dataNameRequired; }
            set
            {
                this.dataNameRequired = value;
                OnPropertyChanged("DataNameRequired");
            }
        }

        /// <summary>
        /// Data-name mode is on by default.
        /// </summary>
        private bool dataNameRequired = true;

        /// <summary>
        /// Fixed id used when data-name mode is off; its visibility follows DataNameRequired.
        /// </summary>
        [WritableValue]
        [PropertyClassification(1, "Reference ID", new[] { "Data" })]
        [BooleanPropertyHidden("DataNameRequired", true)]
        public string ReferenceID
        {
            get
            {
                return this.referenceID;
            }
            set
            {
                this.referenceID = value;
                this.OnPropertyChanged("ReferenceID");
            }
        }

	    [PropertyClassification(2, "Data Name", new[] {"Data"})]
	    [BooleanPropertyHidden("DataNameRequired", false)]
	    [WritableValue]
		[FormDataPickerEditor]
		public override string DataName
		{
			get
			{
				// Falls back to "ReferenceID" only while never set; assigning null stores an empty
				// string instead.
				return this.dataName ?? "ReferenceID";
			}
			set
			{
				this.dataName = (value ?? string.Empty);
				this.OnPropertyChanged("DataName");
			}
		}

		[WritableValue]
		[PropertyClassification(3, "Read Only", new[] {"Data"})]
		public bool IsReadonly
		{
			get
			{
				return this.isReadonly;
			}
			set
			{
				this.isReadonly = value;
				OnPropertyChanged("IsReadonly");
			}
		}
		[WritableValue]
		[PropertyClassification(-5, "Css Class", new[] { "View" })]
		[SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
		public string CssClass {
			get { return this.cssClass; }
			set
			{
				this.cssClass = value;
				OnPropertyChanged("CssClass");
			}
		}
		/// <summary>
		/// Returns null for a blank ReferenceID, otherwise one usage linking to that id in the
		/// Contact role.
		/// </summary>
		public ElementUsageData[] GetElementUsages()
		{
			if (!string.IsNullOrWhiteSpace(ReferenceID))
				return new ElementUsageData[]
				{
					new ElementUsageData
					{
						ToEntityId = this.ReferenceID,
						Role = ElementUsageRole.Contact
					}
				};
			return null;
		}

		public object ConsumeDataReturnValue { get; set; }

		public void ConsumeData(IDictionary<string, object> data)
		{
		}


        public DataDescription[] InputData
        {
            get
            {
                // With the getter's default, DataName is empty only after an explicit empty or
                // null assignment, which suppresses the input.
                if (this.DataNameRequired && !string.IsNullOrEmpty(this.DataName) )
                    return new [] {new DataDescription(new QuameVex(typeof(string)), this.DataName, false, false, true)};
                return null;
            }
        }

        private string referenceID;
        private string dataName;
        private bool isReadonly;
	    private string cssClass;
	}


}
