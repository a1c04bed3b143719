using System;
using System.ComponentModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.CoreSteps.DataBase
{
    /// <summary>
    /// Base for database steps that work on one stored entity type, optionally with an entity
    /// extension type, both picked by full type name.
    /// </summary>
    [Writable]
    public abstract class AbstractTypeStep : ISyncStep, INotifyPropertyChanged
    {
        [WritableValue]
        protected string typeName;

        [WritableValue]
        protected string extensionTypeName;

        public abstract OutcomeScenarioData[] OutcomeScenarios { get; }

        public abstract ResultData Run(StepStartData data);

        [PropertyClassification(0, "Type Name", new string[] { "Entity Fetch Definition" })]
        [TypePickerEditor(TypePick.ORMEntity)]
        public virtual string TypeName
        {
            get
            {
                return typeName;
            }
            set
            {
                typeName = value;
                OnTypeChanged();
                OnPropertyChange("TypeName");
            }
        }

        /// <summary>
        /// Whether the extension type can be picked; steps that never read extension fields
        /// return false.
        /// </summary>
        [PropertyHidden]
        public virtual bool ShowExtension
        {
            get { return true; }
        }

        [PropertyClassification(1, "Extension Type Name", new string[] { "Entity Fetch Definition" })]
        [TypePickerEditor(TypePick.EntityExtension)]
        [PropertyHiddenByValue("ShowExtension", false, true)]
        public virtual string ExtensionTypeName
        {
            get
            {
                return extensionTypeName;
            }
            set
            {
                extensionTypeName = value;
                OnTypeChanged();
                OnPropertyChange("ExtensionTypeName");
            }
        }

        /// <summary>
        /// Null while no type is picked or the name no longer resolves.
        /// </summary>
        protected virtual Type GetEntityType()
        {
            return TypeUtilities.FindTypeByFullName(TypeName, false);
        }

        protected virtual Type GetExtensionType()
        {
            if (!ShowExtension)
                return null;
            return TypeUtilities.FindTypeByFullName(ExtensionTypeName, false);
        }

        /// <summary>
        /// Inputs and outcomes depend on the types, so the designer is told to rebuild both.
        /// </summary>
        protected virtual void OnTypeChanged()
        {
            OnPropertyChange("InputData");
            OnPropertyChange("OutcomeScenarios");
        }

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChange(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
