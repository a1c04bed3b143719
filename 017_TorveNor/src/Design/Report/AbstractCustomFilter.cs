/*
 * Base class for custom report filters stored through configuration storage, leaving Applies and
 * IncludeRow to subclasses. RuntimeBehavior is the stored setting; IsRuntimeEditable and
 * IsSharingValue read it as booleans.
 */
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service.Attributes;
using TorveNor.Utilities;

namespace TorveNor.Design.Report
{
    [Writable]
    public abstract class AbstractCustomFilter : ICustomFilter
    {
        [WritableValue]
        [PropertyHidden]
        public string ID { get; set; }

        [WritableValue]
        [NoRuntimeEditable]
        [PropertyClassification(new string[] { "General" }, "Filter Name", 0)]
        public string Name { get; set; }

        [PropertyHidden]
        public ReportDefinition Report { get; set; }

        private RuntimeFilterBehavior runtimeBehavior = RuntimeFilterBehavior.None;
        [WritableValue]
        [PropertyClassification(0, "Runtime Behavior", "Settings")]
        [NoRuntimeEditable()]
        public RuntimeFilterBehavior RuntimeBehavior
        {
            get { return runtimeBehavior; }
            set { runtimeBehavior = value; }
        }
        
        [PropertyHidden]
        public bool IsRuntimeEditable
        {
            get { return RuntimeBehavior == RuntimeFilterBehavior.Editable; }
            // Setting false resets to None, which also clears SharedValue.
            set { RuntimeBehavior = value ? RuntimeFilterBehavior.Editable : RuntimeFilterBehavior.None; }
        }

        [PropertyHidden]
        public bool IsSharingValue
        {
            get { return runtimeBehavior == RuntimeFilterBehavior.SharedValue; }
        }

        // override legacy filters that saved with IsRuntimeEditable
        public void Read(ReadStream stream)
        {
            // Only a stored true changes anything; a missing or false flag leaves the current
            // behaviour.
            if(stream.ContainsValue("IsRuntimeEditable") && stream.GetValue<bool>("IsRuntimeEditable"))
            {
                this.runtimeBehavior = RuntimeFilterBehavior.Editable;
            }
        }

        /// <summary>
        /// Writes nothing itself.
        /// </summary>
        public void Save(WriteStream stream)
        {
        }

        public abstract bool Applies(ReportDefinition definition);

        public abstract bool IncludeRow(System.Data.DataRow row);
    }
}
