/*
 * Describes one output value of an end step: its name, type, list and null flags, and an optional
 * flow data path it is linked to. Each setter raises PropertyChanged only when the value actually
 * changes. Setting FlowDataName while Step is set looks up that flow data and copies its type, its
 * null flag and the last segment of the path as the name. Changing Type or IsArray by hand clears
 * the link, but the isSettingFlowData flag stops the type change made by the lookup from clearing
 * the path it has just set.
 */
using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
    [DataContract]
    [ObjectEditor("Silverdark.Designers.Flows.Editors.EndStepDataPickerEditor, silverdark.designer, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null", ObjectEditorType.BelowProperties, "Pick from flow data.")]
    public class EndStepDataDescription : INotifyPropertyChanged
    {
        /// <summary>
        /// Only the fields marked DataMember are serialized; Step, EditorAttribute and the
        /// reentrancy flag are not.
        /// </summary>
        [DataMember]
        private string          name;                   // name of the field, e.g. Result
        [DataMember]
        private DecisionsType   type;                   // data type of the field, e.g. System.String
        [DataMember]
        private string          flowDataName;           // path to flow data, e.g. loanApplication.address.city
        [DataMember]
        private bool            canBeNull;
        [DataMember]
        private bool            isArray;

        /// <summary>
        /// Set by the owning step; while it is null, FlowDataName is stored without any lookup.
        /// </summary>
        internal IFlowAwareStep Step { get; set; }

        bool isSettingFlowData = false;

        public EndStepDataDescription()
        {
            this.type = new QuameVex(typeof(String));
        }

        [PropertyClassification(0, "Output data name", new string[]{"General Information"})]
        public String Name
        {
            get { return this.name; }
            set
            {
                if (this.name == value)
                    return;

                this.name = value;
                OnPropertyChanged("Name");
            }
        }

        [PropertyClassification(0, "Data type", new string[]{"Type Information"})]
        public DecisionsType Type
        {
            get { return this.type; }
            set
            {
                // When the current type is null there is no equality check, so the new value is
                // always assigned and reported.
                if (this.type != null && this.type.Equals(value))
                    return;

                this.type = value;
                OnPropertyChanged("Type");
                // A type chosen by hand no longer matches the linked data, so the link is removed.
                if(!isSettingFlowData)
                    FlowDataName = String.Empty;
            }
        }

        [PropertyHidden]
        public bool IsLinked
        {
            get { return !String.IsNullOrEmpty(this.flowDataName); }
        }
        [PropertyClassification(42, "Flow data path", new string[] { "General Information" })]
        [PropertyHiddenByValue("ShowFlowDataName", false, true)]
        public String FlowDataName
        {
            get
            {
                return this.flowDataName;
            }
            set
            {
                if (this.flowDataName == value)
                    return;

                this.flowDataName = value;
                OnPropertyChanged("FlowDataName");
                OnPropertyChanged("IsLinked");

                // If the path is not found, it is kept, but the type, null flag and name stay
                // unchanged.
                if (this.Step != null && !string.IsNullOrEmpty(this.flowDataName))
                {
                    DataDescription dataDesc = Step.FindFlowData(this.flowDataName);
                    if (dataDesc != null)
                    {
                        // The finally block resets the flag even if one of the setters throws, so
                        // later manual edits still clear the link.
                        try
                        {
                            isSettingFlowData = true;
                            // IsArray is not copied from the flow data; only the type, the null
                            // flag and the name are.
                            this.Type = dataDesc.Type;
                            this.CanBeNull = dataDesc.CanBeNull;
                            // For example, "loanApplication.address.city" gives "city". A path
                            // without a dot gives index -1 + 1 = 0, so the whole path is used.
                            Name = flowDataName.Substring(flowDataName.LastIndexOf('.') + 1);
                        }
                        finally
                        {
                            isSettingFlowData = false;
                        }
                    }
                }
            }
        }
        /// <summary>
        /// Always false; it is read by the PropertyHiddenByValue attribute on FlowDataName.
        /// </summary>
        public bool ShowFlowDataName
        {
            get
            {
                return false;
            }
        }

        [PropertyClassification(2, "Is list", new string[]{"Type Information"})]
        public Boolean IsArray
        {
            get { return this.isArray; }
            set
            {
                if (this.isArray == value)
                    return;

                this.isArray = value;
                OnPropertyChanged("IsArray");
                if(!isSettingFlowData)
                    FlowDataName = String.Empty;
            }
        }

        [PropertyClassification(2, "Can be null", new string[]{"Type Information"})]
        public Boolean CanBeNull
        {
            get { return this.canBeNull; }
            set
            {
                if (this.canBeNull == value)
                    return;

                this.canBeNull = value;
                OnPropertyChanged("CanBeNull");
            }
        }

        [PropertyHidden]
        public PropertyEditorAttribute EditorAttribute { get; set; }

        public override string ToString()
        {
            // For example, the name "Result" with a Type.Name of "String" and IsArray set gives
            // "Result (String[])". A null type gives "Result ()".
            return String.Format("{0} ({1})", name, Type == null ? "" : Type.Name + (IsArray ? "[]" : ""));
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
