/*
 * Writes a step result into the flow state at DataPath, which is either a plain variable name or a
 * variable followed by a dotted member path. For a dotted path, the existing variable is fetched
 * and unwrapped if it is a data reference. It is then updated through DataUtilities.SetValue and
 * stored back only when the setter returns a different object. Usage checks and renames work on
 * the leading part of DataPath. An output description is produced only for plain names with linked
 * data. Validation checks list-ness and type compatibility between the mapped data and the
 * writable data the step offers at DataPath.
 */
using System.Collections.Generic;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation;
using TorveNor.Utilities.validation.Rules;
using System.Linq;
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow.Mapping.OutputImpl
{
    /// <summary>
    /// The ChangeValueOutputMapping
    /// 
    /// Maps the mapped value to an embedded variable
    /// </summary>
    [Writable]
    [ValidationRules]
    public sealed class ChangeValueOutputMapping : OutputMappingBase, IFlowAwareMapping, IOutputMappingWithLinkedData
    {
        /// <summary>
        /// Shared by all instances; DoMapping checks IsDebugEnabled before logging so the message
        /// is only formatted when debug output is on.
        /// </summary>
        static Log log = new Log("Flow Engine");
        #region Construction
        public ChangeValueOutputMapping() : base()
        {

        }
        /// <summary>
        /// The description is later cloned and renamed to DataPath to describe the output.
        /// </summary>
        public ChangeValueOutputMapping(DataDescription data)
        {
            this.data = data;
        }
        #endregion
        #region Properties
        /// <summary>
        /// DataPath
        /// 
        /// Represents the path to the embedded variable that the mapped value will be stored in
        /// </summary>
        [WritableValue]
        [EmptyStringRule("You must select a data path.", BreakLevel.Fatal)]
        public string DataPath { get; set; }
        #endregion

        #region IFlowAwareMapping
        [WritableValue]
        DataDescription data;
        public DataDescription LinkedData { get { return this.data; } }
        #endregion

        #region Methods
        public override void DoMapping(string resultValueName, FlowStateData overallData, ResultData resultData, string flowId, string stepId, DataPair[] stepInputData)
        {
            if (log.IsDebugEnabled) { log.Debug("ChangeValue in output is trying to set: {0}", resultValueName); }
            // set with value in fullname instead of value
            if (DataPath.Contains('.'))
            {
                // e.g. test.firstname
                string[] splits = DataPath.Split(new char[] { '.' }, 2);
                // The split has a count of 2, so the rest of the path stays together; e.g.
                // "test.address.city" gives "test" and "address.city". Only the variable itself
                // must exist here, and SetValue walks the deeper members.
                if (overallData[splits[0]] == null)
                {
                    // A missing or null leading variable stops the mapping, because there is no
                    // object to set a member on.
                    throw new System.Exception(string.Format("ChangeValue mapping is trying to set a property on a NULL object named: {0}", splits[0]));
                }
                else
                {
                    object o = overallData[splits[0]];
                    // A data reference is replaced by its current value, so SetValue works on the
                    // underlying object rather than on the reference.
                    if(o is AbstractDataReference) o = (o as AbstractDataReference).GetValue(); 
                    // If o was unwrapped from a reference and SetValue returns a different object,
                    // the write-back below replaces the reference in the flow state with the plain
                    // value.
                    object result = DataUtilities.SetValue(o, splits[1], resultData[resultValueName]);
                    // only overwrite if the reference is different (like when the setter returns a copy)
                    if(!object.Equals(o, result)) overallData[splits[0]] = result;
                }
            }
            else
            {
                // Without a dot, the result value is assigned directly to the variable named by
                // DataPath.
                overallData[DataPath] = resultData[resultValueName];
            }
        }
        public override DataDescription[] GetDataDescriptionForOutput()
        {
            // Only a non-null, undotted DataPath with linked data yields a description; dotted
            // paths and a missing linked description give an empty array.
            if(this.DataPath != null && !this.DataPath.Contains(".") && this.data != null) 
                return new DataDescription[]{
                    data.CloneData().Also(it =>
                    {
                        // The clone keeps the type information of the linked data but takes
                        // DataPath as its name, display name and nested variable name.
                        it.DisplayName = it.Name = this.DataPath;
                        it.NestedVariableName = this.DataPath;
                    })
                };
            return new DataDescription[0];

        }
        public override bool UsesData(string name)
        {
            // A name of "test" also matches "test.firstname", but not "tester".
            return this.DataPath != null && (this.DataPath == name || this.DataPath.StartsWith(name + "."));
        }
        public override void ChangeDataName(string fromName, string toName)
        {
            // UsesData has already established that DataPath starts with fromName, so the
            // substring is the remaining suffix, or empty on an exact match.
            if (UsesData(fromName))
            {
                // Only the leading variable name is changed; e.g. renaming "a" to "b" turns
                // "a.data" into "b.data".
                this.DataPath = toName + DataPath.Substring(fromName.Length);
            }
        }
        public ValidationIssue[] GetValidationIssues(IFlowStepWrapper step, DataDescription mappedData)
        {
            // An empty or null DataPath produces no issues from this method.
            if (string.IsNullOrEmpty(DataPath)) return new ValidationIssue[0];

            List<ValidationIssue> issues = new List<ValidationIssue>();

            if (step == null)
            {
                // Without step information nothing about DataPath can be checked, so this single
                // fatal issue is returned.
                issues.Add(new ValidationIssue(this,
                                               "Flow step information missing or invalid.",
                                               string.Empty,
                                               BreakLevel.Fatal,
                                               "DataPath"));
            }
            else
            {
                // DataPath is resolved against the data the step can write, and a null list is
                // treated as empty.
                var stepData = step.GetDataDescriptionsForStep(DataDescriptionType.Write);
                DataDescription dataPath = DataUtilities.GetDataDescription(stepData ?? new DataDescription[0], DataPath, DataDescriptionType.Write);
                // The checks form one else-if chain, so at most one issue is reported, and the
                // first failing check wins.
                if (dataPath == null || dataPath.Type == null)
                {
                    issues.Add(new ValidationIssue(this,
                                                   "Data not found [" + DataPath + "]",
                                                   string.Empty,
                                                   BreakLevel.Fatal,
                                                   "DataPath"));
                }
                else if (mappedData == null || mappedData.Type == null)
                {
                    issues.Add(new ValidationIssue(this,
                                                   "Mapped data information missing or invalid.",
                                                   string.Empty,
                                                   BreakLevel.Fatal,
                                                   "DataPath"));
                }
                else if (mappedData.IsList && !dataPath.IsList)
                {
                    // A list result cannot be stored in a single-valued target; the next branch
                    // covers the reverse case.
                    issues.Add(new ValidationIssue(this,
                                                   string.Format("Expected a single {0}.", mappedData.Name),
                                                   string.Empty,
                                                   BreakLevel.Fatal,
                                                   "DataPath"));
                }
                else if (!mappedData.IsList && dataPath.IsList)
                {
                    issues.Add(new ValidationIssue(this,
                                                   string.Format("Expected a list of {0}.", mappedData.Name),
                                                   string.Empty,
                                                   BreakLevel.Fatal,
                                                   "DataPath"));
                }
                else if (!SelveNo.IsAssignableFrom(dataPath.Type, mappedData.Type))
                {
                    // Types are compared only after list-ness agrees; this is the only issue here
                    // that carries a ValidationCode.
                    issues.Add(new ValidationIssue(this,
                                                   "Incompatible data type [" + mappedData.Type.GetSimpleTypeName() + "->" + dataPath.Type.GetSimpleTypeName() + "]",
                                                   string.Empty,
                                                   BreakLevel.Fatal,
                                                   "DataPath") { ValidationCode = 42 });
                }
            }

            return issues.ToArray();
        }
        #endregion
    }
}
