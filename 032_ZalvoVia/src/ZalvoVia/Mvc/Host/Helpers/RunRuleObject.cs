/*
 * Request and result shapes for running form rules.
 */
using Newtonsoft.Json;

namespace ZalvoVia.Mvc.Host.Helpers
{
	public  class RunRuleObject
	{
	    public RunRuleObject()
	    {
	    }

	    public RunRuleObject(bool runAllRule)
	        : this()
	    {
	        this.RunAllRule = runAllRule;
	    }

	    /// <summary>
	    /// Chains through the other two constructors. No constructor sets InstanceId or
	    /// RuleProcessingEventId, so both stay null until assigned.
	    /// </summary>
	    public RunRuleObject(string componentId, string events, bool runAllRule)
	        : this(runAllRule)
	    {
	        this.ComponentId = componentId;
	        this.Events = events;
	    }

	    public string ComponentId { get; set; }
	    public string InstanceId { get; set; }
	    public string RuleProcessingEventId { get; set; }
	    public bool RunAllRule{get;set;}
	    public string Events { get; set; }
	}

    public class RunRulesResult
    {
        public string[] ComponentKeys{get;set;}
        public Areas.Webform.Models.FormIssues FormIssues{get;set;}
        
        public FormDataChangedControls[] DataChangedControls { get; set; }

        /// <summary>
        /// Holds the results for child forms as nested instances of the same type, so a full result
        /// forms a tree.
        /// </summary>
        public RunRulesResult[] ChildFormResult { get; set; }

    }
}
