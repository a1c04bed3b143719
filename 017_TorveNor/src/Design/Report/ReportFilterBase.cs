/*
 * Base class for report filters that edit a SQL select statement. Subclasses implement Apply and
 * FilterApplies. The base class supplies a display name, a runtime behavior setting, change
 * notification and read hooks for configuration storage. RuntimeBehavior is the single source for
 * IsRuntimeEditable and IsSharingValue. ShowRuntimeEditableProperty decides through reflection
 * whether the RuntimeBehavior editor is shown. UpdateFilter re-announces that decision after
 * construction and after ReadComplete.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.Service.Attributes;
using System;
using System.ComponentModel;
using System.Linq;

namespace TorveNor.Design.Report
{
    public abstract class ReportFilterBase : ISqlReportFilter, INotifyPropertyChanged, IObjectEditorSource
    {

        protected string name;

        /// <summary>
        /// Subscribers cannot attach before the constructor runs, so this notification reaches only
        /// listeners added inside a subclass's own field setup.
        /// </summary>
        public ReportFilterBase()
        {
            UpdateFilter();
        }



        /// <summary>
        /// Returns an empty array. Subclasses override this method to offer editors.
        /// </summary>
        public virtual EditorInformation[] GetEditors()
        {
            return new EditorInformation[]{
            };
        }

        [WritableValue]
        [PropertyHidden]
        public string ID { get; set; }

        [PropertyHidden]
        public virtual ReportDefinition Report { get; set; }

        [WritableValue]
        [PropertyClassification(new[] { "General" })]
        [NoRuntimeEditable]
        public string Name
        {
            // The first read with a null or empty name caches the ToString result without raising
            // PropertyChanged. An empty string stays empty, because ToString's ?? only replaces
            // null.
            get
            {
                if (String.IsNullOrEmpty(this.name))
                {
                    this.name = this.ToString();
                }
                return this.name;
            }
            set
            {
                // Raises PropertyChanged only when the value actually changes.
                if (this.name != value)
                {
                    this.name = value;
                    OnPropertyChanged("Name");

                }
            }
        }

        [NoRuntimeEditable]
        [ReadonlyEditor]
        [PropertyClassification(-1, "Filter Type Name", new [] { "Settings" })]
        public String FilterTypeName
        {
            get { return GetType().Name; }
            // Assignments are ignored, so the value always reflects the runtime type's simple
            // name.
            set
            {
            }

        }
        public override String ToString()
        {
            // With no name set, the text comes from StringUtils.SplitCamelCaseString applied to
            // the concrete type's name.
            return this.name ?? StringUtils.SplitCamelCaseString(GetType().Name, false);
        }


        [PropertyHidden]
        public virtual bool ShowRuntimeEditableProperty
        {
            get
            {
                // Every classified property in this base class (Name, FilterTypeName,
                // RuntimeBehavior) carries NoRuntimeEditable. The result is therefore true only
                // when a subclass adds a classified property without that attribute.
                var properties = GetType()
                    .GetProperties()
                    .Where(p => PropertyClassificationAttribute.Of( p) != null && NoRuntimeEditableAttribute.Of( p) == null);
                return properties != null && properties.Count() != 0;
            }
        }

        private RuntimeFilterBehavior runtimeBehavior;

        [WritableValue]
        [PropertyClassification(0, "Runtime Behavior", new [] { "Settings" })]
        [PropertyHiddenByValue("ShowRuntimeEditableProperty", false)]
        [NoRuntimeEditable]
        public RuntimeFilterBehavior RuntimeBehavior
        {
            get
            {
                return this.runtimeBehavior;
            }
            set
            {
                // Raises the change notification on every set, even when the value is unchanged.
                this.runtimeBehavior = value;         
                OnPropertyChanged("Behavior");         
            }
        }

        [PropertyHidden]
        public bool IsRuntimeEditable
        {
            get
            {
                // True only for Editable. SharedValue and None both read as false.
                return RuntimeBehavior == RuntimeFilterBehavior.Editable;
            }
            set
            {
                // False maps to None, so setting false on a SharedValue filter drops the
                // sharing.
                this.RuntimeBehavior = value ? RuntimeFilterBehavior.Editable : RuntimeFilterBehavior.None;
            }
        }
        [PropertyHidden]
        public bool IsSharingValue
        {
            get
            {
                // Reads the field directly, so it agrees with RuntimeBehavior without raising any
                // event.
                return this.runtimeBehavior == RuntimeFilterBehavior.SharedValue;
            }
        }

      
        private void UpdateFilter()
        {

            // RuntimeBehavior is hidden through PropertyHiddenByValue keyed on this property, so
            // raising the change lets an editor recompute that visibility.
            OnPropertyChanged("ShowRuntimeEditableProperty");         
        }

     
        public abstract void Apply(CompositeSelectStatement statement);


        public abstract bool FilterApplies(CompositeSelectStatement jSelect);


        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void OnPropertyChanged(string propertyName)
        {
            // Checking for null skips the raise when no handler is attached.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }



        /// <summary>
        /// Called after reading, so property listeners see the visibility flag once loading is
        /// complete.
        /// </summary>
        public virtual void ReadComplete()
        {
            this.UpdateFilter();
        }

        public virtual void Read(ReadStream stream)
        {            
            // A stored IsRuntimeEditable value of true becomes Editable. A missing key or a false
            // value leaves the field as it was.
            if(stream.ContainsValue("IsRuntimeEditable") && stream.GetValue<bool>("IsRuntimeEditable"))
                runtimeBehavior = RuntimeFilterBehavior.Editable;
        }

        public virtual void Save(WriteStream stream)
        {
        }
    }

}
