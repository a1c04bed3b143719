/*
 * Editable description of one piece of flow data: its name, type, list flag and nullability. It
 * raises PropertyChanged on most edits and converts to and from DataDescription. ToDataDescription
 * and Create copy the same fields both ways, so a description round-trips through a placeholder.
 * HideCanBeNull hides the nullability choice and forces it on.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation.Rules;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.Serialization;


namespace TorveNor.Design.Flow.CoreSteps
{
    [DataContract]
    [ValidationRules]
    public class PlaceholderData : INotifyPropertyChanged
    { 

        private String name;
        private bool isArray;
        private bool canBeNull;
        private DecisionsType type;
        private String tagValue;
        private bool hideCanBeNull;

        public PlaceholderData()
        {
            // The parameterless constructor defaults the type to a QuameVex built from String; the
            // other constructors take the type from their argument.
            type = new QuameVex(typeof(String));
        }
        

        public PlaceholderData(DecisionsType dataType, String dataName, bool isArray)
        {
            DataName = dataName;
            DataType = dataType;
            IsArray = isArray;
        }

        /// <summary>
        /// CanBeNull is only set here; the other argument constructor leaves it false.
        /// </summary>
        public PlaceholderData(String dataName, bool isList, bool canBeNull, DecisionsType dataType)
        {
            DataName = dataName;
            IsArray = isList;
            CanBeNull = canBeNull;
            DataType = dataType;
        }

        public DataDescription ToDataDescription()
        {
            // The last argument is always false, and EditorAttribute and TagValue are carried over
            // so that Create can read them back.
            return new DataDescription(this.type, this.name, this.isArray, this.canBeNull, false)
                {
                    EditorAttribute = this.EditorAttribute,
                    TagValue = this.tagValue
                };
        }

        internal static PlaceholderData Create(DataDescription dd)
        {
            // Assigning through the properties raises change events, but a new instance has no
            // subscribers yet.
            return new PlaceholderData()
                {
                    DataName = dd.Name,
                    DataType = dd.Type,
                    IsArray = dd.IsList,
                    CanBeNull = dd.CanBeNull,
                    EditorAttribute = dd.EditorAttribute,
                    TagValue = dd.TagValue
                };
        }


        [DataMember]
        [EmptyStringRule]
        [PropertyClassification(new String[] { "Data Definition" }, "Name", 0)]
        public String DataName
        {
            get { return this.name; }
            set
            {
                this.name = value;
                OnPropertyChanged("DataName");
            }
        }

        [DataMember]
        [NullRule]
        [PropertyClassification(new string[] { "Data Definition" }, "Type", 1)]
        public DecisionsType DataType
        {
            get { return this.type; }
            set
            {
                this.type = value;
                OnPropertyChanged("DataType");
            }
        }

        [DataMember]
        [PropertyClassification(new String[] { "Data Definition" }, "Is List", 2)]
        public bool IsArray
        {
            get { return this.isArray; }
            set
            {
                this.isArray = value;
                OnPropertyChanged("IsArray");
            }
        }

        [DataMember]
        [PropertyClassification(3, "Can Be Null", new String[] { "Data Definition" })]
        [PropertyHiddenByValue("HideCanBeNull", true, true)]
        public bool CanBeNull
        {
            get { return this.canBeNull; }
            set
            {
                this.canBeNull = value;
                OnPropertyChanged("CanBeNull");
            }
        }

        [PropertyHidden]
        public bool HideCanBeNull
        {
            get { return this.hideCanBeNull; }
            set
            {
                this.hideCanBeNull = value;
                // Turning the flag on forces CanBeNull to true; turning it off leaves CanBeNull
                // unchanged.
                if (this.hideCanBeNull) this.CanBeNull = true;

                OnPropertyChanged("HideCanBeNull");
            }
        }

        [DataMember]
        [PropertyHidden]
        public String TagValue
        {
            get { return this.tagValue; }
            // Unlike the other setters, this one raises no change event.
            set { this.tagValue = value; }
        }

        public override String ToString()
        {
            // Example: the name "Orders", a type named "Order" and the list flag on give "Orders
            // (Order[])"; a null name or type gives empty text in its place.
            return string.Format("{0} ({1}{2})", DataName ?? "", this.DataType != null ? this.DataType.Name ?? "" : "", this.IsArray ? "[]" : "");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void OnPropertyChanged(String propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Not a DataMember, so it is not part of the data contract, though the conversions above
        /// copy it.
        /// </summary>
        [PropertyHidden]
        public PropertyEditorAttribute EditorAttribute { get; set; }
    }
}
