using System;
using TorveNor.ComponentData;

namespace TorveNor.Design.Form.Utils
{
	/// <summary>
	/// Names the action a form control offers for one trigger; a control may carry several, one per
	/// trigger, and the same action may serve more than one trigger.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public class ProvidesTriggerActionAttribute : Attribute
	{
		public ProvidesTriggerActionAttribute(Type actionType, FormTriggerType triggerType)
		{
			this.ActionType = actionType;
			this.TriggerType = triggerType;
		}

		public Type ActionType { get; private set; }

		public FormTriggerType TriggerType { get; private set; }
	}
}
