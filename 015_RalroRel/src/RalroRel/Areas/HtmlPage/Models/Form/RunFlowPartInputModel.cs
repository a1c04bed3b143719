/*
 * Holds a flow id, an instance id and an array of name–value parameters, with no defaults besides
 * null.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using System;

namespace RalroRel.Areas.HtmlPage.Models.Form
{
    public class RunFlowPartInputModel
    {
        public String FlowId { get; set; }
        public String InstanceId { get; set; }
        public DataPair[] Parameters { get; set; }
    }
}
