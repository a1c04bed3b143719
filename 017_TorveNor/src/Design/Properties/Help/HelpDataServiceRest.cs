/*
 * Sends element descriptions to a remote help creator and fetches all published help over HTTP.
 * Submissions are queued as background jobs rather than sent during the call.
 */
using TorveNor.Design.Flow.CoreSteps.Http;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using TorveNor.Utilities.Data;
using Newtonsoft.Json;

namespace TorveNor.Design.Properties.Help
{
    public class HelpDataServiceRest
    {
        private string baseUrl = "https://support.vendor.example/portal/Primary/";
        private string helpCreatorFlowID = "HELP_CREATOR_FLOW_ID";
        private string getAllHelpFlowUrl = "PostDataToFlow/Public Web Services/GetAllHelp";

        public void CallHelpCreator(string key, string elementType, string elementName, PropertyDefinition[] propertyDefList,
        Outcome[] outcomes)
        {
            // Returns at once unless the designer setting for automatic help requests is on.
            if (!DesignerSettings.Instance.SubmitHelpRequestAutomatically) return;

            // The job is queued on the low priority queue to run about five seconds from now.
            DateTime soon = DateUtilities.Now().AddSeconds(5);
            DefaultThreadJob job = new DefaultThreadJob(delegate
            {
                var jsonSettings = new JsonSerializerSettings
                {
                    NullValueHandling = NullValueHandling.Ignore
                };

                var data = new
                {
                    VersionId = ZenriVia.VERSION,
                    Key = key,
                    ElementType = elementType,
                    ElementName = elementName,
                    Outcomes = outcomes,
                    Inputs = propertyDefList
                };

                string json = JsonConvert.SerializeObject(data, Formatting.None, jsonSettings);

                // Posts the JSON to the base address, with the creator flow id and JSON output
                // requested in the query string.
                HttpPost.POST(string.Format(
                "{0}?FlowId={1}&Action=api&outputtype=JSON", baseUrl, helpCreatorFlowID), json);
            });

            // The job id joins the element name, key and element type.
            job.Id = "Help Submission " + elementName + " " + key + " " + elementType;
            ThreadJobService.AddToQueue(soon, job, "Low Priority Queue");
        }

        public string CallGetAllHelp()
        {
            // Returns the response of a GET on the base address joined with the GetAllHelp path.
            return HttpUtilities.GET(string.Format("{0}{1}", baseUrl, getAllHelpFlowUrl));
        }
    }
}
