/*
 * Holds a flow's timer settings. Interval is AutoRunTime in milliseconds, raised to at least 1000,
 * so 250 ms becomes 1000; Key is the flow name plus ":TIMEELSPED". JsonIgnore keeps the flow
 * itself out of serialized output.
 */
using System;
using NorbeTix.UI.Forms;
using Newtonsoft.Json;

namespace ZalvoVia.Mvc.Host.Helpers
{
	public  class DataFlowTimerFacade
	{
	    public DataFlowTimerFacade(FormDataFlow dataFlow)
	    {
	        this.FlowName = dataFlow.FlowName;
	        this.Interval = (dataFlow.AutoRunTime.TotalMilliseconds < 1000d)? 1000d: dataFlow.AutoRunTime.TotalMilliseconds;
	        this.DataFlow = dataFlow;
	        this.Key = String.Format("{0}:TIMEELSPED",dataFlow.FlowName);
	    }

	    public string Key{get;set;}
		public string FlowName { get; set; }
		public double Interval { get; set; }
		[JsonIgnore]
        public FormDataFlow DataFlow { get; set; }
   
	}
}
