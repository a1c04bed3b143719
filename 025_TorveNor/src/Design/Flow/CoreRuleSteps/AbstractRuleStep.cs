/*
 * Forms the base of rule steps. By default, Run returns false and no input data is declared.
 * Anchor data whose name clashes with an input is stored as a renamed copy. The class also holds
 * verb and value text for display and raises property-change events. Subclasses override
 * InputData, Run and the info methods, and can hook OnAnchorDataChanging and OnAnchorDataChanged
 * around each AnchorData assignment. Read and Save do nothing here.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using System;
using System.ComponentModel;
using System.Linq;
using System.Security;

namespace TorveNor.Design.Flow.CoreRuleSteps
{
    public abstract class AbstractRuleStep : IRuleStep, IDataConsumer, INotifyPropertyChanged, IWritable
    {
        [WritableValue]
        private DataDescription anchorData;
        /// <summary>
        /// Set by the AnchorData setter: true only when the last assigned anchor was renamed
        /// because its name matched an input.
        /// </summary>
        [WritableValue]
        private bool anchorConflict;
        private string verbInfo = String.Empty;

        public AbstractRuleStep()
        {
        }

        public virtual bool Run(RuleStepExecutionData data)
        {
            return false;
        }

        [PropertyHidden]
        public DataDescription AnchorData
        {
            get { return anchorData; }
            // Example: with an input named "Order", assigning anchor data named "Order" stores the
            // result of CloneData, renamed "Order_input", and sets anchorConflict to true.
            set
            {
                if (value == null)
                {
                    anchorConflict = false;
                }
                else if (InputData == null || InputData.Length == 0)
                {
                    anchorConflict = false;
                }
                else if (InputData.FirstOrDefault(i => i.Name == value.Name) != null)
                {
                    value = value.CloneData();
                    value.Name = value.Name + "_input";
                    anchorConflict = true;
                }
                else
                {
                    anchorConflict = false;
                }

                // The Changing hook runs while the old value is still stored, then the field is
                // set, then notification and the Changed hook follow. There is no equality check,
                // so assigning the same anchor repeats the whole sequence.
                var oldData = anchorData;
                OnAnchorDataChanging(oldData, value);
                anchorData = value;
                OnPropertyChanged(nameof(AnchorData));
                OnAnchorDataChanged(oldData, anchorData);
            }
        }
        protected virtual void OnAnchorDataChanging(DataDescription oldData, DataDescription newData) { }
        protected virtual void OnAnchorDataChanged(DataDescription oldData, DataDescription newData) { }

        [PropertyHidden]
        public string VerbInfo
        {
            get { return verbInfo; }
            set
            {
                if (verbInfo == value)
                    return;
                verbInfo = value;
                InvalidateVerbInfo();
            }
        }
        /// <summary>
        /// Subclasses call these when text derived from other state changes. Each raises a
        /// notification named for the display property.
        /// </summary>
        protected void InvalidateVerbInfo()
        {
            OnPropertyChanged("VerbInfo");
        }
        protected void InvalidateValueInfo()
        {
            OnPropertyChanged("ValueInfo");
        }

        public virtual string GetVerbInfo(IInputMapping[] mappings)
        {
            return VerbInfo;
        }
        public virtual string GetValueInfo(IInputMapping[] mappings)
        {
            return String.Empty;
        }

        /// <summary>
        /// A null mapping is shown as "[no mapping set]" rather than failing.
        /// </summary>
        protected string GetValueInfo(IInputMapping mapping)
        {
            if (mapping == null)
                return "[no mapping set]";
            else
                return mapping.ToString();
        }

        public virtual bool HasEditableValue
        {
            get { return true; }
        }

        [PropertyHidden]
        public virtual DataDescription[] InputData
        {
            // Returns a new empty array on each read, so the clash check in AnchorData finds
            // nothing unless a subclass overrides this.
            get { return new DataDescription[] { }; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// This path is silenced while skipPropertyChangedNotification is set. ChangeProperty
        /// raises its events directly and does not check that flag.
        /// </summary>
        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null && !skipPropertyChangedNotification)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        /// <summary>
        /// Returns false and leaves the field unchanged when object.Equals finds the values equal.
        /// Otherwise it stores the value and raises one event per name, in order:
        /// ChangeProperty(ref x, 5, "A", "B") raises A, then B. A null names array raises nothing.
        /// </summary>
        protected bool ChangeProperty<T>(ref T property, T value, params string[] propertyNames)
        {
            if (object.Equals(property, value))
                return false;

            property = value;
            if (PropertyChanged != null)
            {
                foreach (string propertyName in propertyNames ?? new string[] { })
                    PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
            return true;
        }
        protected bool skipPropertyChangedNotification;

        public virtual void Read(ReadStream stream)
        {
        }
        public virtual void Save(WriteStream stream)
        {
        }
    }
}
