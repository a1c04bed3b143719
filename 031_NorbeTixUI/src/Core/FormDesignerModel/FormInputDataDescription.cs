/*
 * Describes one form input as a name, a type id, list and null flags and the outcome paths it is
 * output on, and turns that description into a DataDescription on demand. Every editable property
 * setter goes through ChangeProperty, so PropertyChanged is raised only when a value really
 * changes. GetDataDescription looks up the stored type id when it is called and gives null if the
 * type is not found. The attached Form supplies the outcome path names offered for
 * OutputScenarios.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using NorbeTix.UI.Forms;

namespace NorbeTix.UI.Core.FormDesignerModel
{
    [ValidationRules]
    [Writable]
    public class FormInputDataDescription : INotifyPropertyChanged
    {
        /// <summary>
        /// Shared by all instances; GetDataDescription uses it to warn when the stored type id
        /// cannot be resolved.
        /// </summary>
        static Log log = new Log(typeof(FormInputDataDescription));

        #region Fields

        private string name;
        private bool isList;
        private bool canBeNull;
        private string typeId;
        private string[] outputScenarios;


        #endregion

        #region Constructors

        /// <summary>
        /// Constructors do not validate arguments, and therefore should not be used for property deserialization.
        /// </summary>
        public FormInputDataDescription()
        {
        }

        public FormInputDataDescription(string name, bool isList, bool canBeNull, DecisionsType type)
        {
            this.name = name;
            this.isList = isList;
            this.canBeNull = canBeNull;
            // Stores the type's full name; GetDataDescription later looks the type up by full name
            // from this value.
            this.typeId = type == null ? null : type.GetTypeName();
        }

        /// <summary>
        /// Copies name, list flag, null flag and type from an existing DataDescription; a null
        /// argument throws NullReferenceException when Name is read.
        /// </summary>
        public static FormInputDataDescription Create(TorveNor.Design.Flow.Mapping.DataDescription data)
        {
            return new FormInputDataDescription(data.Name, data.IsList, data.CanBeNull, data.Type);
        }
        #endregion
        #region Properties

        [EmptyStringRule("Name must be specified")]
        [WritableValue]
        [PropertyClassification(10, "Name", new string[] { "Input Data" })]
        public string Name
        {
            get { return name; }
            set { this.ChangeProperty(ref name, value, "Name"); }
        }

        [EmptyStringRule("Type must be specified")]
        [PropertyClassification(20, "Type", new string[] { "Input Data" })]
        [WritableValue]
        [DecisionsTypePickerEditor]
        public string TypeId
        {
            get { return typeId; }
            set { this.ChangeProperty(ref typeId, value, "TypeId"); }
        }

        [PropertyClassification(30, "Is List", new string[] { "Input Data" })]
        [WritableValue]
        public bool IsList
        {
            get { return isList; }
            set { this.ChangeProperty(ref isList, value, "IsList"); }
        }

        [PropertyClassification(40, "Can Be Null", new string[] { "Input Data" })]
        [WritableValue]
        public bool CanBeNull
        {
            get { return canBeNull; }
            set { this.ChangeProperty(ref canBeNull, value, "CanBeNull"); }
        }

        [PropertyClassification(10, "Output on Paths", new string[] { "Output Data" })]
        [WritableValue]
        [StringList(nameof(OutcomePaths))]
        public string[] OutputScenarios
        {
            get { return outputScenarios; }
            set { this.ChangeProperty(ref outputScenarios, value, "OutputScenarios"); }
        }

        #endregion

        /// <summary>
        /// Returns a legible description of the port.
        /// </summary>
        public override string ToString()
        {
            // Null name and type id print as empty text, and lists get "[]"; for example Name
            // "Amount", typeId "Decimal" and IsList true give "Amount (Decimal[])".
            return string.Format("{0} ({1}{2})", Name ?? "", typeId ?? string.Empty, IsList ? "[]" : "");
        }

        #region PropertyChanged

        public event PropertyChangedEventHandler PropertyChanged;
        private void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// object.Equals handles nulls on either side; for arrays it compares references, so a new
        /// array with the same contents still counts as a change and raises the event. Returns true
        /// only when the field was assigned.
        /// </summary>
        bool ChangeProperty<T>(ref T property, T value, params string[] propertyNames)
        {
            if (object.Equals(property, value))
                return false;

            property = value;

            // A null names array raises nothing, although the field has still been assigned.
            foreach (var propertyName in propertyNames ?? new string[0])
                this.OnPropertyChanged(propertyName);

            return true;
        }

        #endregion

        /// <summary>
        /// The lookup runs on every call, so a type added or removed later changes the result;
        /// callers must handle the null result for an unknown type id.
        /// </summary>
        public DataDescription GetDataDescription()
        {
            DecisionsType type = TorveNor.Design.DataStructure.DataStructureService.GetDecisionsTypeByFullName(this.TypeId);
            if (type == null)
            {
                log.LogWarn("Type '{0}' not found. Ignoring form input.", this.TypeId);
                return null;
            }
            return new DataDescription(type, Name, IsList, CanBeNull, false);
        }


        //We need this because the control ItemConveter looks for Forms to get outputs so you can potentialy be left hanging.
        private ISilverForm form;
        [PropertyHidden]
        public ISilverForm Form { get => form; set => form = value; }
        /// <summary>
        /// The StringList attribute on OutputScenarios names this property; without a Form it
        /// yields an empty array, and its setter discards any value.
        /// </summary>
        [PropertyHidden]
        public string[] OutcomePaths
        {
            get
            {
                if (Form == null)
                    return new string[0];
                return Form.OutboundScenarioNames;
            }
            set { }
        }
    }
}
