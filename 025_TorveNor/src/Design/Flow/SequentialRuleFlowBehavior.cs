/*
 * Behavior for sequential rule flows: marked sync through ISyncFlowBehavior, rollback disabled,
 * and form-related and task toolbox items hidden.
 */
using System;
using System.Linq;

using TorveNor.Design.Flow;
using TorveNor.Utilities.ObjectResolver;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow
{
	public class SequentialRuleFlowBehavior : DefaultFlowBehavior, ISyncFlowBehavior
	{
		public override string GetUserMessage(Flow f)
		{
			return "Sequential Rules should take in values and produce either a single or multiple outputs.";
		}

		public override string Name
		{
			get
			{
				return "Sequential Rule";
			}
		}


		public override bool IsUserSettable
		{
			get
			{
				return true;
			}
		}

		public override bool ToolboxFilterOut(Flow f, string[] category, string name, bool isCategory)
		{
			// Hides an item when any category segment contains "Form", or its name contains "Form"
			// or "Add Task" (case-sensitive), so "Add Task Step" is hidden; otherwise defers to
			// the base, which keeps everything.
			if( category != null
				&&  category.FirstOrDefault(c => c.Contains("Form")) != null )
				return true;
			else if( name != null
				&& name.Contains("Form"))
				return true;
			else if (name != null 
				&& name.Contains("Add Task"))
				return true;
			else
				return base.ToolboxFilterOut(f, category, name, isCategory);
		}

		public override bool RollbackEnabled
		{
			get
			{
				return false;
			}
		}

		public override string CreateGalleryImage => "behavior icons|rule-data-return.svg";
	}
}
