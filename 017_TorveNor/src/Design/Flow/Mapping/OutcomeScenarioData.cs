/*
 * Describes one outcome of a step or flow: an exit point name and the output data descriptions
 * produced on that exit. The class is serialized through its DataMember properties, can be cloned
 * and validated, and is ordered by exit point name. Two scenarios are equal when their names match
 * and ArrayUtilities.AreArraysEqualWithSorting accepts their output arrays. Validation, equality
 * and DescribeOutput all read the OutputData property rather than the field, so they also trigger
 * its type lookup for a single QuameVex output. OutcomeScenarioInformation separately pairs a
 * non-empty parent path with a sort key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Runtime.Serialization;

using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.Mapping
{
    [DataContract]
    public class OutcomeScenarioData : ICloneableData, IValidationSource, IComparable<OutcomeScenarioData>, IComparable
    {
        public OutcomeScenarioData()
        {
        }
        public OutcomeScenarioData(string exitPointName)
        {
            this.exitPointName = exitPointName;
        }
        public OutcomeScenarioData(string exitPointName, params DataDescription[] outputData)
        {
            this.exitPointName = exitPointName;
            this.outputData = outputData;
        }

        private string exitPointName;
        private DataDescription[] outputData;

        /// <summary>
        /// Grabs output data that has a matching name in the outputData array.
        /// </summary>
        public DataDescription GetOutputDataByName(string name)
        {
            // bail if empty
            if (outputData == null)
            {
                return null;
            }

            // Matching uses exact, case-sensitive string equality and returns the first hit. The
            // field is read directly, bypassing the OutputData getter.
            foreach (DataDescription od in outputData)
            {
                if (od.Name == name)
                {
                    return od;
                }
            }
            return null;

        }
        

        #region public fields

        [DataMember]
        public string ExitPointName { get => exitPointName; set => exitPointName = value; }

        [DataMember]
        public DataDescription[] OutputData 
        { 
            get 
            { 
                // A null or empty array skips every check and is returned as stored.
                if (!ArrayUtilities.IsEmpty(outputData))
                {
                    if (outputData.Length == 1)
                    {
                        // For a single output typed as QuameVex, the getter tries to resolve the
                        // native type. A null result and an exception are both logged through the
                        // duplicate-filtering log, and in either case the stored array is still
                        // returned at the end.
                        if (outputData[0].Type is QuameVex)
                        {
                            QuameVex nativeType = outputData[0].Type as QuameVex;
                            if (!string.IsNullOrEmpty(nativeType.GetTypeName()))
                            {
                                Type type = null;
                                try
                                {
                                    type = nativeType.ToNativeType();
                                    if (type == null)
                                    {
                                        new Log("Flow Engine").LogErrorFilteredForDuplicates(this, "Could not find type " + nativeType.GetTypeName());
                                    }
                                }
                                catch (Exception e)
                                {
                                    new Log("Flow Engine").LogErrorFilteredForDuplicates(this, "Could not find type " + nativeType.GetTypeName());
                                }
                            }
                        }
                        else
                        {
                            return outputData;
                        }
                    }
                    else
                    {
                        // With more than one output the getter returns a copy, so replacing
                        // elements of the returned array leaves the stored array unchanged. A
                        // single-element array is returned as the stored instance.
                        return outputData.ToArray();
                    }
                }
                return outputData;
            } 
            set => outputData = value; 
        }
        #endregion

        #region public methods

        /// <summary>
        /// Builds a new array one element longer, so any earlier reference to the old array is
        /// unaffected. A null newData is appended as it is.
        /// </summary>
        public void AddOutputData(DataDescription newData)
        {
            List<DataDescription> newDataDescription = new List<DataDescription>();

            if (outputData != null && outputData.Length > 0)
            {
                newDataDescription.AddRange(outputData);
            }

            newDataDescription.Add(newData);

            outputData = newDataDescription.ToArray();

        }


        /// <summary>
        /// A null output array becomes an empty array in the clone, so a clone never holds null
        /// output data.
        /// </summary>
        public object CloneData()
        {
            OutcomeScenarioData outcomeScenarioData = new OutcomeScenarioData();
            outcomeScenarioData.exitPointName = exitPointName;

            if (outputData != null)
            {
                outcomeScenarioData.outputData = ArrayUtilities.Clone(outputData);
            }
            else
            {
                outcomeScenarioData.outputData = new DataDescription[0];
            }

            return outcomeScenarioData;
        }

        public bool IsValid()
        {
            // The scenario is valid unless at least one issue has the Fatal level; issues at lower
            // levels do not make it invalid.
            return GetValidationIssues()?.Any(x => x.Level == BreakLevel.Fatal) != true;

        }

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>(); 

            // Outputs are checked only when an exit point name is present. A missing name reports
            // just that one issue.
            if (string.IsNullOrEmpty(ExitPointName))
            {
                issues.Add(new ValidationIssue("ExitPointName must be specified"));
            }
            else
            {
                foreach (DataDescription od in OutputData ?? new DataDescription[0])
                {
                    // One issue is added for each output that has any fatal issue, so several bad
                    // outputs produce repeated identical messages.
                    bool hasFatalIssues = (od.GetValidationIssues() ?? new ValidationIssue[0]).Any(x => x.Level == BreakLevel.Fatal);
                    if (hasFatalIssues)
                    {
                        issues.Add(new ValidationIssue(String.Format("Scenario '{0}' has invalid output data description", this.ExitPointName)));
                    }
                }
            }

            return issues.ToArray();
            

        }

        #endregion

        #region IComparable

        /// <summary>
        /// A null name on either side compares as equal. Otherwise the order comes from the
        /// culture-sensitive string CompareTo of the two names.
        /// </summary>
        public int CompareTo(OutcomeScenarioData other)
        {
            if (ExitPointName == null || other.ExitPointName == null)
            {
                return 0;
            }
            return ExitPointName.CompareTo(other.ExitPointName);
        }

        #endregion

        /// <summary>
        /// Objects that are not scenarios fall back to object reference equality through
        /// base.Equals.
        /// </summary>
        public override bool Equals(object obj)
        {
            // empty or diffrent types
            if (!(obj is OutcomeScenarioData other))
            {
                return base.Equals(obj);
            }

            // check exit point name
            if (other.ExitPointName != ExitPointName)
            {
                return false;
            }

            // check out-put data
            return ArrayUtilities.AreArraysEqualWithSorting(other.OutputData, OutputData, true, true);
        }

        public int CompareTo(object obj)
        {
            return CompareTo((OutcomeScenarioData)obj);
        }

        /// <summary>
        /// Writes the exit point name, then one line for each output description's ToString.
        /// </summary>
        public string DescribeOutput()
        {
            var sb = new StringBuilder();

            sb.AppendLine(ExitPointName);

            Array.ForEach(OutputData ?? new DataDescription[0], od => { sb.AppendLine(od.ToString()); });

            return sb.ToString();
        }
    }

    public sealed class OutcomeScenarioInformation
    {
        /// <summary>
        /// The steps required to find a scenario
        /// </summary>
        public string[] ParentPath { get; set; }
        /// <summary>
        /// An optional key for use in ordering the step results vs flow results.
        /// </summary>
        public int SortKey { get; set; }
        /// <summary>
        /// A null or empty path is rejected with ArgumentNullException; the sort key is stored as
        /// given.
        /// </summary>
        public OutcomeScenarioInformation(string[] path, int sortKey)
        {
            if(ArrayUtilities.IsEmpty(path))
            {
                throw new ArgumentNullException(nameof(path));
            }

            ParentPath = path;
            SortKey = sortKey;
        }
    }
}
