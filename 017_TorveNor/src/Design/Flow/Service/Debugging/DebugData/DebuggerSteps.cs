using TorveNor.Design.Flow.StepImplementations;
using System;
using System.Linq;

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    /// <summary>
    /// All public methods on this class are registered as workflow steps under
    /// System/Advanced/Debugger.
    /// </summary>
    [AutoRegisterMethodsOnClass(true, "System", "Advanced", "Debugger")]
    [ShapeImageAndColorProvider(null, "flow step images|log.svg")]
	public class DebuggerSteps
	{
		/// <summary>
		/// Is the context had an exception
		/// </summary>
		
		public bool EndedInException(string debugId)
		{
            // Retrieve is called with true for every step here; the result is used without a null
            // check.
            return DebugDataStorage.Retrieve(debugId, true).HasExceptions;
		}
		
		
		
		/// <summary>
		/// Is the context still executing... it hasn't ended yet.
		/// </summary>
		
		public bool IsExecuting(string debugId)
		{
            return !DebugDataStorage.Retrieve(debugId, true).End.HasValue;
		}
		
		
		
		/// <summary>
		/// The start time of this context
		/// </summary>
		
		public DateTime GetStartTime(string debugId)
		{
            return DebugDataStorage.Retrieve(debugId, true).Start;
		}
		
		
		
		/// <summary>
		/// Total time for how long this has been or was running... end - start
		/// </summary>
		
		public TimeSpan GetRunningTime(string debugId)
		{
            var item = DebugDataStorage.Retrieve(debugId, true);
            // While still running, the end is taken as the current local time, so the value grows
            // on each call.
            return (item.End ?? DateTime.Now) - item .Start;
        }
		
		
		
		/// <summary>
		/// End (only valid after the context has ended)
		/// </summary>
		
		public DateTime? GetEndTime(string debugId)
		{
            return DebugDataStorage.Retrieve(debugId, true).End;
        }
		
		
		
		/// <summary>
		/// Number of steps executed for that context.  Number of logs in visual dev
		/// </summary>
		
		public int GetNumberOfSteps(string debugId)
		{
            var item = DebugDataStorage.Retrieve(debugId, true);
            // Data not of AbstractDebugData type yields 0 rather than failing.
            if (item is AbstractDebugData abData)
            {
                return abData.EventCount;
            }

            return 0;
        }
		

		/// <summary>
		/// Gets the children of passed context of the given type
		/// </summary>
		/// <param name="debugId"></param>
		/// <param name="subContextType">type of the children to return</param>
		/// <param name="onlyChildren">only direct children will be returned.
		/// If false will also return the children's sub contexts</param>
		public int GetNumberOfSubContexts(string debugId, DebuggerStepContextType subContextType, bool onlyChildren)
        {
            var item = DebugDataStorage.Retrieve(debugId, true);
            // onlyChildren is inverted to mean recursive; with recursion the count includes
            // grandchildren.
            var children = (item as AbstractDebugData)?.GetChildren(!onlyChildren).ToArray() ?? new AbstractDebugData[0];

            if (subContextType == DebuggerStepContextType.Any)
            {
                return children.Length;
            }
            else if (subContextType == DebuggerStepContextType.Flows)
            {
                return children.OfType<FlowDebugData>().Count();
            }
            else if (subContextType == DebuggerStepContextType.Forms)
            {
                return children.OfType<FormDebugData>().Count();
            }
            else if (subContextType == DebuggerStepContextType.Rules)
            {
                return children.OfType<RuleDebugData>().Count();
            }

            // Any other enum value counts as zero.
            return 0;
        }
		


		/// <summary>
		/// returns only the first level of sub contexts... not the subcontext's subcontexts
		/// </summary>
		[ShapeImageAndColorProvider(null, "flow step images|list.svg")]
		public string[] ListSubContexts(string debugId)
        {
            var item = DebugDataStorage.Retrieve(debugId, true);
            var abstractItem = item as AbstractDebugData;
            // Covers both a non-abstract item and a null Children list; null children and blank
            // ids are dropped.
            var children = abstractItem == null ? new AbstractDebugData[0] : abstractItem.Children ?? new AbstractDebugData[0];

            return children.Where(c => c != null && !string.IsNullOrWhiteSpace(c.Id))
                .Select(c => c.Id)
                .ToArray();
        }
		
		
		
		/// <summary>
		/// Gets the current step if available.  This is typically used when receiving an exception and you want to know which step.
		/// The current step will be the last thing logged to be started and is still running.  (Highest in sub context tree).   If the context isn't executing, it will return the top step or nothing
		/// </summary>
		
		public string GetCurrentStep(string debugId)
        {
            var item = DebugDataStorage.Retrieve(debugId, true);
            // Only the first of the current steps is reported; with none, a fixed placeholder text
            // is returned.
            var current = item.CurrentSteps?.FirstOrDefault();
            return current == null ? "[no current step]" : current.Name;
        }
		

        /// <summary>
        /// Get the number of exceptions on this specific context (do not include child context's)
        /// </summary>

        public int GetNumberOfExceptions(string debugId)
		{
            var item = DebugDataStorage.Retrieve(debugId, true);
            // Always 0 or 1, since only a has-exceptions flag is available, not a count.
            return (item as AbstractDebugData)?.HasExceptions == true ? 1 : 0;
        }
		
		
		
		/// <summary>
		/// If the context is for a rule .. return the true or false based on the rule's result
		/// </summary>
		
		public bool GetRuleResult(string debugId)
		{
            var item = DebugDataStorage.Retrieve(debugId, true);
            // Non-rule data and null output paths both give false.
            return (item as RuleDebugData)?.OutputPath == RuleOutputPath.True;
		}
		
		public RuleOutputPath GetRuleExecutionResult(string debugId)
		{
            var item = DebugDataStorage.Retrieve(debugId, true);
            // Non-rule data or a null output path are reported as False, which cannot be told
            // apart from a real False result.
            return (item as RuleDebugData)?.OutputPath ?? RuleOutputPath.False;
        }
		
		
		
		/// <summary>
		/// Get the ending outbound path for this context
		/// </summary>
		
		public string GetOutboundPath(string debugId)
		{
            var item = DebugDataStorage.Retrieve(debugId, true);
            return item.OutputPath;
		}
	}

	public enum DebuggerStepContextType
	{
		
		Any = 0,
		
		
		Flows = 1,
		
		
		Forms = 2,
		
		
		Rules = 3
	}
}
