/*
 * Events that tell clients which matrix cells, rows or columns were updated, refreshed, added or
 * deleted, with one data entry per affected dimension. An event can merge into a refresh event,
 * where it simply drops out. It can also merge into an update event for the same entity type and
 * dimension, where its data entries are appended.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.Design.Flow.Service.Edit
{
	[DataContract]
	public enum MatrixRuleEventType
	{
		[IgnoreDataMember]
		None,
		[EnumMember]
		Update,
		[EnumMember]
		Refresh,
		[EnumMember]
		Add,
		[EnumMember]
		Delete
	}

	[DataContract]
	public enum MatrixRuleEventEntityType
	{
		[IgnoreDataMember]
		None,
		[EnumMember]
		Cell,
		[EnumMember]
		Row,
		[EnumMember]
		Column
	}

	[DataContract]
	public sealed class MatrixRuleEvent : IMergeableEvent
	{
		#region Data Members

		[DataMember]
		public MatrixRuleEventType EventType { get; set; }

		[DataMember]
		public MatrixRuleEventEntityType EntityType { get; set; }

		[DataMember]
		public string DimensionId { get; set; }

		[DataMember]
		public MatrixRuleEventData[] Data { get; set; }

		#endregion

		#region ILocalPlatformEvent implementation

		public bool CanMergeInto(IMergeableEvent ev)
		{
			if (ev is MatrixRuleRefreshEvent)
				return true;

			if (ev is MatrixRuleEvent)
			{
				var ruleEvent = (MatrixRuleEvent)ev;
				// Both events must be updates, because the target's type must be Update and also
				// equal this event's type; an Add never merges, and an Update for Row "r1" merges
				// only into another Row update for "r1".
				return ruleEvent.EventType == MatrixRuleEventType.Update &&
					ruleEvent.EntityType == this.EntityType &&
					ruleEvent.EventType == this.EventType &&
					ruleEvent.DimensionId == this.DimensionId;
			}

			return false;
		}

		public void MergeInto(IMergeableEvent ev)
		{
			if (this.CanMergeInto(ev))
			{
				if (ev is MatrixRuleRefreshEvent)
					return;

				var ruleEvent = (MatrixRuleEvent)ev;
				// The target's entries come first, then this event's; 2 entries plus 3 give 5 in
				// that order, with duplicates kept.
				ruleEvent.Data = ruleEvent.Data.Concat(this.Data).ToArray();
			}
			else
			{
				throw new NotSupportedException();
			}
		}

		#endregion
	}

	[DataContract]
	public sealed class MatrixRuleEventData
	{
		#region Data Members

		[DataMember]
		public string DimensionId { get; set; }

		[DataMember]
		public string DisplayValue { get; set; }

		[DataMember]
		public string MappingType { get; set; }

		[DataMember]
		public ValidationIssue[] ValidationIssues { get; set; }

		[DataMember]
		public RuleActionDisplayData[] Actions { get; set; }

		[DataMember]
		public bool AllowActions { get; set; }

		#endregion

		#region Constructors

		public MatrixRuleEventData()
		{
		}

		/// <summary>
		/// Builds one cell's entry: the mapping type is the mapping's runtime class name, or empty
		/// when there is no mapping, and Actions stays null unless the rule allows actions.
		/// </summary>
		public MatrixRuleEventData(string columnId, MatrixIntersection intersection, MatrixRule matrixRule)
		{
			this.DimensionId = columnId;
			this.DisplayValue = intersection.ToString(matrixRule);
			this.MappingType = intersection.Mapping?.GetType().Name ?? string.Empty;
			this.ValidationIssues = intersection.GetValidationIssues(matrixRule);

			if (matrixRule.AllowActions)
				this.Actions = intersection.Actions.Select(a => new RuleActionDisplayData(matrixRule, a)).ToArray();

			this.AllowActions = matrixRule.AllowActions;
		}

		#endregion
	}
}
