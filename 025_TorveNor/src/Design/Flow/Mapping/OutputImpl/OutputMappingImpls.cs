/*
 * Provides two output mappings that take a collection produced by a step, pick one element and
 * hand it to a nested SubMapping. Each copies the collection into an object array, puts the first
 * or last element into a fresh ResultData under the same result name and result path, and calls
 * SubMapping.DoMapping with the other arguments unchanged. Data-name queries, renames and output
 * descriptions are delegated to SubMapping. Validation checks it against a non-list copy of the
 * mapped description, and a DataDescription given at construction is exposed as LinkedData.
 */
using System;
using System.Collections;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.Cache;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Utilities.validation.Tests;
using TorveNor.Utilities.WrappedTypes;
using TorveNor.Design.Flow.Service;
using Decisions.Security;

namespace TorveNor.Design.Flow.Mapping.OutputImpl
{
	/// <summary>
	/// Output mapping that returns the first item in a list.
	/// </summary>
	[Writable]
	[ValidationRules]
	public sealed class ArrayFirstItemOutputMapping : OutputMappingBase, IFlowAwareMapping, IOutputMappingWithLinkedData
	{
		#region Constructors

		/// <summary>Initializes a new instance of the ArrayFirstItemOutputMapping class.</summary>
		public ArrayFirstItemOutputMapping()
		{
		}
		public ArrayFirstItemOutputMapping(DataDescription data)
		{
			this.data = data;
		}
		#endregion

		#region Public properties

		/// <summary>Gets and sets the SubMapping value.</summary>
		[NullRule]
		[WritableValue]
		public IOutputMapping SubMapping { get; set; }

		#endregion

		#region DataMethods

		/// <summary>
		/// Only the sub-mapping can refer to flow data, so with none set no name is used and
		/// renames do nothing.
		/// </summary>
		public override bool UsesData(string name)
		{
			if (SubMapping != null)
			{
				return SubMapping.UsesData(name);
			}
			return false;
		}

		public override void ChangeDataName(string fromName, string toName)
		{
			if (SubMapping != null)
			{
				SubMapping.ChangeDataName(fromName, toName);
			}
		}
		#endregion

		[WritableValue]
		private DataDescription data;
		public DataDescription LinkedData => this.data;

		#region IOutputMapping Members

		/// <summary>
		/// Without a SubMapping the call returns before reading the result, so even a missing value
		/// passes. Otherwise the value must be a non-empty ICollection: for [x, y, z] the
		/// sub-mapping receives x under resultValueName, and anything else, including null, throws
		/// InvalidOperationException.
		/// </summary>
		public override void DoMapping(string resultValueName, FlowStateData overallData, ResultData resultData, string flowId, string stepId, DataPair[] stepInputData)
		{
			if (this.SubMapping == null)
				return;
			ICollection collection = resultData[resultValueName] as ICollection;
			if (collection != null && collection.Count > 0)
			{
				Object[] items = new Object[collection.Count];
				collection.CopyTo(items, 0);
				Object firstItem = items[0];
				ResultData mappedData = new ResultData(resultData.ResultPath);
				mappedData[resultValueName] = firstItem;
				this.SubMapping.DoMapping(resultValueName, overallData, mappedData, flowId, stepId, stepInputData);
			}
			else
			{
				throw new System.InvalidOperationException("Flow variable is not a collection or is empty.");
			}
		}


		/// <summary>
		/// With no SubMapping the mapping outputs nothing.
		/// </summary>
		public override DataDescription[] GetDataDescriptionForOutput()
		{
			if (SubMapping == null)
				return new DataDescription[0];
			else
				return SubMapping.GetDataDescriptionForOutput();
		}
		#endregion

		/// <summary>
		/// The sub-mapping sees one element, so it is checked against a clone of the description
		/// with IsList cleared, leaving the caller's description unchanged.
		/// </summary>
		public ValidationIssue[] GetValidationIssues(IFlowStepWrapper step, DataDescription mappedData)
		{
			if (this.SubMapping != null)
			{
				DataDescription result = (DataDescription)mappedData.CloneData();
				result.IsList = false;
				return Extenders.GetMappingInvalidIssues(step, result, this.SubMapping);
			}
			return new ValidationIssue[0];
		}
	}

	/// <summary>
	/// Output mapping that returns the last item in a list.
	/// </summary>
	[Writable]
	[ValidationRules]
	public sealed class ArrayLastItemOutputMapping : OutputMappingBase, IFlowAwareMapping, IOutputMappingWithLinkedData
	{
		#region Constructors

		/// <summary>Initializes a new instance of the ArrayLastItemOutputMapping class.</summary>
		public ArrayLastItemOutputMapping()
		{
		}
		public ArrayLastItemOutputMapping(DataDescription data)
		{
			this.data = data;
		}
		#endregion

		#region Public properties

		/// <summary>Gets and sets the SubMapping value.</summary>
		[NullRule]
		[WritableValue]
		public IOutputMapping SubMapping { get; set; }

		#endregion

		#region DataMethods

		/// <summary>
		/// Delegates like the first-item mapping: with no SubMapping no name is used.
		/// </summary>
		public override bool UsesData(string name)
		{
			if (SubMapping != null)
			{
				return SubMapping.UsesData(name);
			}
			return false;
		}

		public override void ChangeDataName(string fromName, string toName)
		{
			if (SubMapping != null)
			{
				SubMapping.ChangeDataName(fromName, toName);
			}
		}
		#endregion

		[WritableValue]
		private DataDescription data;
		public DataDescription LinkedData => this.data;

		#region IOutputMapping Members

		/// <summary>
		/// Same flow as the first-item mapping but takes the element at Count - 1: for [x, y, z]
		/// the sub-mapping receives z, and a one-item collection yields that item.
		/// </summary>
		public override void DoMapping(string resultValueName, FlowStateData overallData, ResultData resultData, string flowId, string stepId, DataPair[] stepInputData)
		{
			if (this.SubMapping == null)
				return;
			ICollection collection = resultData[resultValueName] as ICollection;
			if (collection != null && collection.Count > 0)
			{
				Object[] items = new Object[collection.Count];
				collection.CopyTo(items, 0);
				Object lastItem = items[items.Length - 1];
				ResultData mappedData = new ResultData(resultData.ResultPath);
				mappedData[resultValueName] = lastItem;
				this.SubMapping.DoMapping(resultValueName, overallData, mappedData, flowId, stepId, stepInputData);
			}
			else
			{
				throw new System.InvalidOperationException("Flow variable is not a collection or is empty.");
			}
		}


		public override DataDescription[] GetDataDescriptionForOutput()
		{
			if (this.SubMapping == null)
				return new DataDescription[0];
			else
				return SubMapping.GetDataDescriptionForOutput();
		}
		#endregion

		/// <summary>
		/// A clone with IsList set to false is checked against SubMapping; no SubMapping means no
		/// issues.
		/// </summary>
		public ValidationIssue[] GetValidationIssues(IFlowStepWrapper step, DataDescription mappedData)
		{
			if (this.SubMapping != null)
			{
				DataDescription result = (DataDescription)mappedData.CloneData();
				result.IsList = false;
				return Extenders.GetMappingInvalidIssues(step, result, this.SubMapping);
			}
			return new ValidationIssue[0];
		}
	}
}
