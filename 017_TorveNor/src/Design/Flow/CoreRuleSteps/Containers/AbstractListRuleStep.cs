using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Interface;

namespace TorveNor.Design.Flow.CoreRuleSteps.Containers
{
	/// <summary>
	/// Base of the list containers: the steps grouped under the container run once for each item
	/// of the anchor list, the item given to them as ElementData, and the container folds the
	/// results of the items into its own.
	/// </summary>
	public abstract class AbstractListRuleStep<T> : AbstractRuleStep, IListRuleStep
	{
		/// <summary>
		/// One item of the anchor list, named after the anchor with " Item".
		/// </summary>
		[PropertyHidden]
		public DataDescription ElementData
		{
			get
			{
				if (this.AnchorData == null)
				{
					return null;
				}
				DataDescription element = this.AnchorData.CloneData();
				element.IsList = false;
				element.Name = this.AnchorData.Name + " Item";
				return element;
			}
		}

		/// <summary>
		/// The result when no steps are grouped under the container (default(T) counts as false).
		/// </summary>
		protected virtual T GetNoSubStepsValue()
		{
			return default(T);
		}

		/// <summary>
		/// Takes the result of the grouped steps for one item. A value ends the loop with that
		/// result; null goes on to the next item.
		/// </summary>
		protected abstract bool? EvaluateChild<TState>(ref TState state, object item, RuleStep child, bool childResult);

		/// <summary>
		/// The result when no item ended the loop, an empty list included.
		/// </summary>
		protected abstract bool EvaluateDefault<TState>(TState state);

		public override bool Run(RuleStepExecutionData data)
		{
			Rule rule = data.Rule ?? RuleEngine.LoadRuleByID(data.RuleId);
			RuleStep group = rule.GetStepsByParentId(data.RuleStepId, RuleStepType.AllGroup).FirstOrDefault();
			if (group == null || !rule.GetStepsByParentId(group.Id).Any())
			{
				return GetNoSubStepsValue() is bool noSubStepsValue && noSubStepsValue;
			}

			T state = default(T);
			IEnumerable items = (this.AnchorData != null ? data.GetData<object>(this.AnchorData.Name) : null) as IEnumerable;
			foreach (object item in items ?? new object[0])
			{
				FlowStateData itemData = new FlowStateData((IDictionary<string, object>)data.AllData ?? new Dictionary<string, object>());
				itemData[this.ElementData.Name] = item;

				RuleStep endStep;
				bool childResult = RuleEngine.RunAllStep(rule, group, data.RuleId, data.RuleTrackingId, itemData, out endStep);
				bool? result = this.EvaluateChild(ref state, item, group, childResult);
				if (result.HasValue)
				{
					return result.Value;
				}
			}
			return this.EvaluateDefault(state);
		}
	}
}
