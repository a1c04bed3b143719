/*
 * Collects the results of evaluating a form instance: visibility and custom-validation results per
 * key in synchronized dictionaries, data-consumption entries in a concurrent bag, and flags for
 * submit, startup, flow continuation and background processing.
 */
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using NorbeTix.UI.Utilities;
using System.Web;
using NorbeTix.UI.Forms;
using TorveNor.Utilities.Data;
using Newtonsoft.Json;

namespace ZalvoVia.Mvc.Host.Areas.Webform.Models
{
    public class FormIssues
    {
        public string FormId;
        public string FormInstanceId;
        public bool IsContinueFlow;

        /// <summary>
        /// Each read copies the bag into a new list, in the bag's own order, which need not match
        /// the order items were added. The empty setter discards assigned values, so deserializing
        /// leaves the bag unchanged.
        /// </summary>
        public List<ConsumeDataExecutionList> ConsumeDataExecutionList
        {
            get
            {
                return ConsumeDataBag.ToList();
            }
            set
            {
                //Value property is present to avoid serialization issue.
            }
        }

        public bool IsProcessingInBackground { get; set; }
        public string ProcessingInBackgroundEventId { get; set; }
        public SyncDictionary<string, VisibilityIssues> VisibilityIssueses = new SyncDictionary<string, VisibilityIssues>();
        public SyncDictionary<string,CustomValidation[]> CustomValidations = new SyncDictionary<string, CustomValidation[]>();

        /// <summary>
        /// ScriptIgnore keeps the bag out of JavaScriptSerializer output; its contents are
        /// serialized only through ConsumeDataExecutionList.
        /// </summary>
        [System.Web.Script.Serialization.ScriptIgnore]
        public ConcurrentBag<ConsumeDataExecutionList> ConsumeDataBag = new ConcurrentBag<ConsumeDataExecutionList>();
        public bool IsFormSumbit = false;
        public bool IsFromStartUp = false;

    }

    public class VisibilityIssues
    {
        public bool EnableDisableControl;
        public bool ShowHideControl;
        public bool ShowHideResult;
        public bool EnableDisableResult;
    }

    public class CustomValidation
    {
        public string Message { get; set; }
        public TorveNor.BreakLevel BreakLevel { get; set; }
    }

    public class ConsumeDataExecutionList
    {
        public string ComponentId { get; set; }
        public object ConsumeDataParameter { get; set; }
    }
}
