/*
 * Lets a form designer bind a contact either through a data name or through a fixed reference ID.
 * When DataNameRequired is set and a data name exists, InputData declares one string input under
 * that name; otherwise it declares none. GetElementUsages reports any non-blank ReferenceID as a
 * usage with the Contact role, whatever DataNameRequired is set to. Incoming form data is accepted
 * by ConsumeData and not used.
 */
using System;
using NorbeTix.UI.Core.FormDesignerModel;
using System.Collections.Generic;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design;

namespace Welnotec.Components
{
    public class SilverContactEditor : ContentBase<object>, ISilverFormDataConsumer, IElementLinkProvider
    {
        public void ConsumeData(IDictionary<string, object> data)
        {
        }
        
        public DataDescription[] InputData
        {
            get
            {
                // A blank name, or DataNameRequired turned off, returns null rather than an empty
                // array.
                if (DataNameRequired && !string.IsNullOrEmpty(DataName))
                {
                    return new DataDescription[]
                    {
                        new DataDescription((QuameVex)typeof(string), DataName, false, false, true)
                    };
                }
                return null;
            }
        }

        /// <summary>
        /// Starts true, so a new component binds through DataName by default.
        /// </summary>
        private bool dataNameRequired = true;

        [WritableValue]
        [PropertyClassification(0, "Reference ID from Data Name", new string[]
        {
            "Data"
        })]
        public bool DataNameRequired
        {
            get
            {
                return this.dataNameRequired;
            }
            set
            {
                this.dataNameRequired = value;
                this.OnPropertyChanged("DataNameRequired");
            }
        }

        private string referenceID;

        [WritableValue]
        [PropertyClassification(1, "Reference ID", new string[]
        {
            "Data"
        })]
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

        private string dataName;
        
        [PropertyClassification(2, "Data Name", new string[]
        {
            "Data"
        })]
        [BooleanPropertyHidden("DataNameRequired", false)]
        [WritableValue]
        [FormDataPickerEditor(false)]
        public override string DataName
        {
            get
            {
                // Falls back to ReferenceID only while the field is null. A null assignment stores
                // an empty string instead, so once set, the getter never returns the fallback
                // again.
                return this.dataName ?? "ReferenceID";
            }
            set
            {
                this.dataName = (value ?? String.Empty);
                this.OnPropertyChanged("DataName");
            }
        }
        
        private bool isReadonly;

        [WritableValue]
        [PropertyClassification(3, "Read Only", new string[]
        {
            "Data"
        })]
        public bool IsReadonly
        {
            get
            {
                return this.isReadonly;
            }
            set
            {
                this.isReadonly = value;
                this.OnPropertyChanged("IsReadonly");
            }
        }
        
        private string cssClass;

        [WritableValue]
        [PropertyClassification(-5, "Css Class", new string[]
        {
            "View"
        })]
        [SelectStringEditor("CssClassList")]
        public string CssClass
        {
            get
            {
                return this.cssClass;
            }
            set
            {
                this.cssClass = value;
                base.OnPropertyChanged("CssClass");
            }
        }

        public ElementUsageData[] GetElementUsages()
        {
            // Only the fixed ReferenceID is reported, even when binding goes through DataName; a
            // blank ID returns null.
            if(!String.IsNullOrWhiteSpace(ReferenceID))
                return new ElementUsageData[]
                { 
                    new ElementUsageData() {ToEntityId = ReferenceID , Role = ElementUsageRole.Contact } 
                };
            return null;
        }
    }
}
