/*
 * Describes one outcome of a flow step: the exit point it leaves through and the data descriptions
 * it outputs. Validation, equality and DescribeOutput read the outputs through OutputData. When
 * OutputData holds a single QuameVex-typed item, reading it also tries to resolve that type and
 * logs a failure. Cloning reads the backing field directly, and instances sort by exit point name.
 * OutcomeScenarioInformation carries a parent path and sort key.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities.Data;

using System.Runtime.Serialization;
using System.Text;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Extensions;
using TorveNor.ServiceLayer.Services.ScopedConfiguration;
using TorveNor.Utilities;
using TorveNor.Utilities.Log;
using CyroTec;

namespace TorveNor.Design.Flow.Mapping
{
	[DataContract]
	public class OutcomeScenarioData: ICloneableData, IValidationSource, IComparable<OutcomeScenarioData>, IComparable
	{
		#region Constructors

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

		#endregion

		#region Public methods

		/// <summary>
		/// Linear search by exact name; null when there is no output data or no match.
		/// </summary>
		public DataDescription GetOutputDataByName(string name)
		{
			if (outputData == null)
				return null;
			foreach (var dataDescription in outputData)
			{
				if (dataDescription.Name == name)
					return dataDescription;
			}
			return null;
		}
		#endregion

		#region Public properties

		/// <summary>
		/// Specify the exit point on the step this element is corresponding to.
		/// </summary>
		[DataMember]
		public string ExitPointName
		{
			get { return exitPointName; }
			set { exitPointName = value; }
		}

		/// <summary>
		/// Specify variables this step will output from the flow.
		/// </summary>
		[DataMember]
		public DataDescription[] OutputData
		{
			// Null or empty arrays come back as stored. A single item returns the stored array
			// itself, while several items return a new array from ToArray, so replacing its
			// elements leaves the stored array alone.
			get
			{
				if (ArrayUtilities.IsEmpty(outputData))
					return outputData;

				if (outputData.Length == 1)
				{
					// A null type or an exception logs the same message; either way the stored
					// array is returned.
					if (outputData[0].Type is QuameVex)
					{
						QuameVex t = outputData[0].Type as QuameVex;
						if (!String.IsNullOrEmpty(t.GetTypeName()))
						{
							Type type = null;
							try
							{
								type = t.ToNativeType();
								if (type == null)
									new Log("Flow Engine").LogErrorFilteredForDuplicates(this, "Could not find type " + t.GetTypeName());
							}
							catch (Exception e)
							{
								
								new Log("Flow Engine").LogErrorFilteredForDuplicates(this, "Could not find type " + t.GetTypeName());
							}
							if (type != null)
								return outputData;
						}
					} else
                    {
						return outputData;
                    }

				} else
                {
					return outputData.ToArray();
				
				}

				return outputData;
			}
			set { outputData = value; }
		}

		/// <summary>
		/// Builds a new array one longer than the old with newData last, so arrays already handed
		/// out keep their contents.
		/// </summary>
		public void AddOutputData(DataDescription newData)
		{
			List<DataDescription> outputDataList = new List<DataDescription>();
			if (outputData != null && outputData.Length > 0)
			{
				outputDataList.AddRange(outputData);
			}
			outputDataList.Add(newData);
			outputData = outputDataList.ToArray();
		}
		#endregion

		#region ICloneableData Members

		/// <summary>
		/// A null output array becomes an empty one in the clone, so a clone never has null output
		/// data.
		/// </summary>
		public object CloneData()
		{
			OutcomeScenarioData cloned = new OutcomeScenarioData();
			cloned.exitPointName = this.exitPointName;
			if (this.outputData != null)
				cloned.outputData = ArrayUtilities.Clone(this.outputData);
			else
				cloned.outputData = new DataDescription[0];
			return cloned;
		}
		#endregion

		#region IValidationSource Members

		/// <summary>
		/// Only BreakLevel.Fatal issues make the scenario invalid; a null issue array counts as
		/// none.
		/// </summary>
		public bool IsValid()
		{
			var issues = GetValidationIssues();
			return !(issues ?? new ValidationIssue[0]).Any(x => x.Level == BreakLevel.Fatal);
		}

		/// <summary>
		/// A missing exit point name gives that single issue and skips the output checks; otherwise
		/// each output with a fatal issue adds one message, so two bad outputs give two identical
		/// messages.
		/// </summary>
		public ValidationIssue[] GetValidationIssues()
		{
			List<ValidationIssue> issues = new List<ValidationIssue>();
			if (String.IsNullOrEmpty(this.ExitPointName))
				issues.Add(new ValidationIssue("ExitPointName must be specified"));
			else
			{
				foreach (DataDescription dd in this.OutputData ?? new DataDescription[0])
				{
					if ((dd.GetValidationIssues() ?? new ValidationIssue[0]).Any(x => x.Level == BreakLevel.Fatal))
					{
						issues.Add(new ValidationIssue(String.Format("Scenario '{0}' has invalid output data description", this.ExitPointName)));
					}
				}
			}
			return issues.ToArray();
		}
		#endregion

		#region IComparable<OutcomeScenarioData> Members

		/// <summary>
		/// A null exit point name on either side compares equal; otherwise names are compared with
		/// String.CompareTo, which is culture-sensitive.
		/// </summary>
		public int CompareTo(OutcomeScenarioData other)
		{
			if (this.ExitPointName == null || other.ExitPointName == null)
				return 0;
			return this.ExitPointName.CompareTo(other.ExitPointName);
		}

		#endregion

		#region object operational overrides

		/// <summary>
		/// A non-OutcomeScenarioData argument falls back to object equality; otherwise names must
		/// match and the output arrays must pass ArrayUtilities.AreArraysEqualWithSorting.
		/// </summary>
		public override bool Equals(object obj)
		{
			OutcomeScenarioData target = obj as OutcomeScenarioData;
			if (target == null)
				return base.Equals(obj);
			if (target.ExitPointName == this.ExitPointName
				&& ArrayUtilities.AreArraysEqualWithSorting(target.OutputData, this.OutputData, true, true))
				return true;
			return false;
		}
		#endregion

		#region IComparable Members

		/// <summary>
		/// The unchecked cast throws InvalidCastException for any other type.
		/// </summary>
		public int CompareTo(object obj)
		{
			return this.CompareTo((OutcomeScenarioData)obj);
		}

		#endregion

		/// <summary>
		/// One line for the exit point name, then one per output description in array order.
		/// </summary>
		public string DescribeOutput()
		{
			StringBuilder sb = new StringBuilder();
			sb.AppendLine(this.ExitPointName);
			Array.ForEach(OutputData ?? new DataDescription[0],od=>sb.AppendLine(od.ToString()));
			return sb.ToString();
		}
		/// <summary>
		/// Specify the exit point on the step this element is corresponding to.
		/// </summary>
		private string exitPointName;

		/// <summary>
		/// Specify variables this step will output from the flow.
		/// </summary>
		private DataDescription[] outputData;
	}

    /// <summary>
    /// The constructor rejects a null or empty path, and both properties stay settable afterwards.
    /// </summary>
    public sealed class OutcomeScenarioInformation
    {


        /// <summary>Initializes a new instance of the OutcomeScenarioInformation class.</summary>
        /// <exception cref="ArgumentNullException"></exception>
        public OutcomeScenarioInformation(string[] path, int sortKey)
        {
            if (path == null || path.Length == 0)
                throw new ArgumentNullException("path");
            this.ParentPath = path;
            this.SortKey = sortKey;
        }

        /// <summary>
        /// Gets the parent path.
        /// </summary>
        /// <value>The parent path.</value>
        public string[] ParentPath { get; set; }

        /// <summary>
        /// Gets the sort key.
        /// </summary>
        /// <value>The sort key.</value>
        public int SortKey { get; set; }

    }

}
