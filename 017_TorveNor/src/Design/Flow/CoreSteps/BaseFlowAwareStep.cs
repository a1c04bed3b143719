/*
 * Base for flow steps that raise property-change notifications and stay bound to a FlowStep.
 * Assigning FlowStep moves the PropertyChanged subscription from the old step to the new one, so
 * subclasses hear its changes through the OnFlowStepPropertyChanged hook, and Dispose detaches
 * from the current step.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities.Data.ObjectComparison;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.CoreSteps
{
	public abstract class BaseFlowAwareStep : IFlowAwareStep
	{
		private FlowStep flowStep;
		public abstract OutcomeScenarioData[] OutcomeScenarios { get; }

		[SkipInComparison]
		[PropertyHidden]
		public virtual Flow Flow { get; set; }

		[SkipInComparison]
		[PropertyHidden]
		public virtual FlowStep FlowStep
		{
			get { return this.flowStep; }
			set
			{
				// Reassigning the same step returns early, so the handler is never subscribed
				// twice.
				if (this.flowStep == value)
				{
					return;
				}
				if (this.flowStep != null)
				{
					this.flowStep.PropertyChanged -= this.OnFlowStepPropertyChanged;
				}
				this.flowStep = value;
				if (this.flowStep != null)
				{
					this.flowStep.PropertyChanged += this.OnFlowStepPropertyChanged;
				}
			}
		}

		public event PropertyChangedEventHandler PropertyChanged;

		protected internal void OnPropertyChanged([CallerMemberName]string propertyName = null)
		{
			if (string.IsNullOrEmpty(propertyName))
			{
				return;
			}
			if (PropertyChanged != null)
			{
				PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}

		/// <summary>
		/// Assigns and notifies only when the value differs by Equals: for x = 3, setting 5 with
		/// names "A" and "B" raises A then B and returns true, while setting 5 again raises nothing
		/// and returns false. Without names nothing is raised, since CallerMemberName is not used
		/// here.
		/// </summary>
		protected bool ChangeProperty<T>(ref T property, T value, params string[] propertyNames)
		{
			if (Equals(property, value))
			{
				return false;
			}
			property = value;
			foreach (string propertyName in (propertyNames ?? new string[0]))
			{
				OnPropertyChanged(propertyName);
			}
			return true;
		}

		public void Dispose()
		{
			if (flowStep != null)
			{
				flowStep.PropertyChanged -= this.OnFlowStepPropertyChanged;
			}
		}

		protected virtual void OnFlowStepPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
		}

		public override string ToString()
		{
			return StringUtils.SplitCamelCaseString(this.GetType().Name, false);
		}
	}

}
