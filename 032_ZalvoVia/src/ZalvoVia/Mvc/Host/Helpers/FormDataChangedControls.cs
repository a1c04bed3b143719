/*
 * Carries a component id together with an arbitrary parameter object, as listed in
 * RunRulesResult.DataChangedControls.
 */
using Newtonsoft.Json;

namespace ZalvoVia.Mvc.Host.Helpers
{
	public  class FormDataChangedControls
	{
	    public string ComponentId{get;set;}
        public object FunctionParameter { get; set; }
	}
}
