/*
 * Base for text rule steps that test an anchor string against a second input named "value".
 * Subclasses supply the verb text and Run. Run reads the anchor under ANCHOR_DATA_NAME and the
 * value from the execution data, then passes both to the shared StringSteps helper together with
 * CaseInsensitive. AbstractStringListStep replaces the single-string "value" input with the list
 * form that list rules read as string[].
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Design.Properties;
using System;
using System.Linq;

namespace TorveNor.Design.Flow.CoreRuleSteps
{
    [Writable]
    [CategoryClassification(1, new string[] { "Inputs" })]
    [CategoryClassification(3, new string[] { "Settings" })]
    public abstract class AbstractStringStep : AbstractRuleStep, IDefaultInputMappingStep
    {
        // Key that Run uses to look up the anchor value in the execution data; it follows
        // AnchorData, so it changes when the anchor is reassigned.
        public string ANCHOR_DATA_NAME { get { return this.AnchorData.Name; } }

        protected readonly StringSteps steps = new StringSteps();

        // Starts as true, so a new step ignores case until the setting is cleared; WritableValue
        // marks it for persistence.
        [WritableValue] private bool caseInsensitive = true;

        protected override void OnAnchorDataChanged(DataDescription oldData, DataDescription newData)
        {
            base.OnAnchorDataChanged(oldData, newData);
            // Raised together with the base change so anything bound to InputData refreshes after
            // the anchor changes.
            OnPropertyChanged("InputData");
        }

        [PropertyClassification(5, "Case Insensitive", new string[] { "Settings" })]
        public bool CaseInsensitive { get { return caseInsensitive; } set { caseInsensitive = value; OnPropertyChanged("CaseInsensitive"); } }

        public override DataDescription[] InputData
        {
            get
            {
                // A new one-element array is built on each get, describing a single string input
                // named "value".
                DataDescription[] results = new DataDescription[1];
                results[0] = new DataDescription(new QuameVex(typeof(string)), "value");
                return results;
            }
        }

        public override string GetValueInfo(IInputMapping[] mappings)
        {
            string result = null;
            // Null mappings are treated as empty. The result is null when no non-null mapping
            // targets "value"; otherwise the first match goes to the single-mapping overload.
            IInputMapping valueInput = (mappings ?? new IInputMapping[0]).FirstOrDefault(m => m != null && "value".Equals(m.InputDataName));
            if (valueInput != null)
            {
                result = GetValueInfo(valueInput);
            }
            return result;
        }

        public virtual IInputMapping[] DefaultInputs
        {
            get
            {
                return new IInputMapping[]
				{
					new ConstantInputMapping("value", typeof(string).FullName, this.InputData?.FirstOrDefault()?.IsList ?? false, null)
				};
            }
        }
    }
    
    public abstract class AbstractStringListStep : AbstractStringStep
    {
        public override DataDescription[] InputData
        {
            get
            {
                DataDescription[] results = new DataDescription[1];
                // The same "value" input, built with the longer constructor; subclasses read it as
                // string[] in Run.
                results[0] = new DataDescription(new QuameVex(typeof(string)), "value", true, false, false);
                return results;
            }
        }

        public override IInputMapping[] DefaultInputs
        {
            get
            {
                // List steps always default to a list-valued constant, whatever InputData reports.
                return new IInputMapping[]
				{
					new ConstantInputMapping("value", typeof(string).FullName, true, null)
				};
            }
        }
    }
}
