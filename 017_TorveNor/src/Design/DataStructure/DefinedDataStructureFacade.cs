/*
 * Each property is a DataMember and WritableValue pair whose PropertyClassification sets its order
 * and group: name and namespace first under Type, base type at 3, and storage option at 4 under
 * Storage.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using System.ComponentModel;
using System.Runtime.Serialization;

namespace TorveNor.Design.DataStructure
{
    /// <summary>
    /// What the designer's property grid edits for a defined data structure: every value is read
    /// from and written to the wrapped structure, so the structure holds the result of the edit.
    /// </summary>
    public class DefinedDataStructureFacade : INotifyPropertyChanged
    {
        /// <summary>
        /// Not checked for null; with a null structure, every property access throws.
        /// </summary>
        protected DefinedDataStructure _definedDataStructure;

        public DefinedDataStructureFacade(DefinedDataStructure definedDataStructure)
        {
            _definedDataStructure = definedDataStructure;
        }

        /// <summary>
        /// Raised only through OnPropertyChanged, which does nothing when no handler is attached.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Setters store the value as given, so a rename changes the structure's own DataTypeName
        /// at once.
        /// </summary>
        [DataMember]
        [WritableValue]
        [PropertyClassification(0, "Name", "Type")]
        public string DataTypeName
        {
            get { return _definedDataStructure.DataTypeName; }
            set { _definedDataStructure.DataTypeName = value; }
        }

        [DataMember]
        [WritableValue]
        [PropertyClassification(1, "Namespace", "Type")]
        public string DataTypeNameSpace
        {
            get { return _definedDataStructure.DataTypeNameSpace; }
            set { _definedDataStructure.DataTypeNameSpace = value; }
        }

        /// <summary>
        /// StorageOption and SuperClass are virtual, so a subclass can change how they are read or
        /// written.
        /// </summary>
        [DataMember]
        [WritableValue]
        [PropertyClassification(4, "Storage Option", "Storage")]
        public virtual StorageOption StorageOption
        {
            get { return _definedDataStructure.StorageOption; }
            set { _definedDataStructure.StorageOption = value; }
        }

        [DataMember]
        [WritableValue]
        [PropertyClassification(3, "Base Type", "Type")]
        public virtual string SuperClass
        {
            get { return _definedDataStructure.SuperClass; }
            set { _definedDataStructure.SuperClass = value; }
        }
    }
}
