/*
 * Base for flow steps that know their Flow and FlowStep. Assigning FlowStep moves a
 * PropertyChanged subscription from the old FlowStep to the new one, and Dispose removes it.
 * Subclasses react to FlowStep changes by overriding OnFlowStepPropertyChanged.
 */
using TorveNor.Design.Flow.Interface;
using TorveNor.Design.Flow.Mapping;
using System;
using System.ComponentModel;

using TorveNor.Design.Properties;
using System.Runtime.CompilerServices;

namespace TorveNor.Design.Flow.CoreSteps
{
	public abstract class BaseFlowAwareStep : IFlowAwareStep
	{
		private FlowStep flowStep = null;

		public abstract OutcomeScenarioData[] OutcomeScenarios
		{
			get;
		}

		[PropertyHidden]
		public virtual Flow Flow
		{
			get;
			set;
		}
		[PropertyHidden]
		public virtual FlowStep FlowStep
		{
			get
			{
				return this.flowStep;
			}
			set
			{
				// Assigning the same instance returns here, so the handler is never attached
				// twice.
				if (this.flowStep == value) return;

				if (this.flowStep != null)
					this.flowStep.PropertyChanged -= OnFlowStepPropertyChanged;

				this.flowStep = value;

				if (this.flowStep != null)
					this.flowStep.PropertyChanged += OnFlowStepPropertyChanged;
			}
		}

		#region INotifyPropertyChanged Implemetation
		public event PropertyChangedEventHandler PropertyChanged;

		protected void OnPropertyChanged([CallerMemberName]string propertyName = null)
		{
			// A null or empty name raises nothing.
			if (String.IsNullOrEmpty(propertyName)) return;
			PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
		}
		/// <summary>
		/// Returns false without raising events when the values are equal. Otherwise it stores the
		/// value and raises one event per given name, and a null names array raises none.
		/// </summary>
		protected bool ChangeProperty<T>(ref T property, T value, params string[] propertyNames)
		{
			if (Object.Equals(property, value)) return false;

			property = value;
			foreach (var p in propertyNames ?? new string[0])
				OnPropertyChanged(p);

			return true;
		}
		#endregion

		#region IDisposable Implementation
		public void Dispose()
		{
			if (this.flowStep != null)
				this.flowStep.PropertyChanged -= OnFlowStepPropertyChanged;
		}
		#endregion

		/// <summary>
		/// Does nothing here; subclasses override it to receive FlowStep changes.
		/// </summary>
		protected virtual void OnFlowStepPropertyChanged(object sender, PropertyChangedEventArgs args)
		{
		}

		public override string ToString()
		{
			return StringUtils.SplitCamelCaseString(this.GetType().Name, false);
		}
	}
}
