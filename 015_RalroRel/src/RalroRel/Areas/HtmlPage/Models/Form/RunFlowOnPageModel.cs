/*
 * Carries flow, instance, folder, page, page context and component identifiers, a row-selection
 * flag and name–value parameters, all plain settable properties without checks.
 */
using System;
using TorveNor.ServiceLayer.Services.ContextData;

namespace RalroRel.Areas.HtmlPage.Models.Form
{
    public class RunFlowOnPageModel
    {
        public String FlowId { get; set; }
        public String InstanceId { get; set; }
        public String FolderId { get; set; }
        public String PageName { get; set; }
        public String PageContextId { get; set; }
        public bool UpdateOnReportRowSelection { get; set; }
        public String ComponentId { get; set; }
        /// <summary>
        /// Stays null until assigned; nothing here creates an empty array.
        /// </summary>
        public DataPair[] Parameters { get; set; }
    }
}
