/*
 * Exercises webhooks against the running instance. Two tests send a POST and a GET request to the
 * instance's webhook URL for a fixed flow ID, carrying login data. WebHookRun stores a trigger
 * folder with one action, runs the trigger, then deletes the folder and checks that the folder and
 * its actions are gone. Requests are built by GetRequest around a URL from createPostUrl, and the
 * trigger's data definitions declare the same three string fields that the run later supplies. A
 * test passes when Send returns true or Run returns an empty string.
 */
using System;
using System.Linq;
using TorveNor.Design.Flow.CoreSteps;
using JaltaTec.UnitTests.Tests.Services;
using JaltaTec.UnitTests.Tests.Utilities;
using TorveNor.Design.WebHooks;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.FrameworkUnitTests;

namespace JaltaTec.UnitTests.Tests.Services
{
    public class WebHookTests : IUnitTest
    {
        /// <summary>
        /// Put into the FlowId query parameter of every webhook URL built in this class.
        /// </summary>
        private string integrationFlowId = "6cde76cd-09bd-11e9-9e75-2016d8b5209f";

        public void PostFlowWebHook()
        {
            string webHookUrl = createPostUrl("FlowId", integrationFlowId);

            var request = GetRequest(webHookUrl, RequestType.Post);

            FrameworkUnitTestAssertion.Assert(WebHookUtility.Send(request), $"Request failed url:{webHookUrl}, userid: admin@company.example");
        }

        public void GetFlowWebHook()
        {
            string webHookUrl = createPostUrl("FlowId", integrationFlowId);

            var request = GetRequest(webHookUrl, RequestType.Get);
            // Only the GET test percent-encodes '@' as %40 in the user ID; the POST test sends the
            // value as given.
            request.Data["userid"] = request.Data["userid"].ToString().Replace("@", "%40");

            FrameworkUnitTestAssertion.Assert(WebHookUtility.Send(request), $"Request failed url:{webHookUrl}, userid: admin@company.example");
        }

        /// <summary>
        /// With base URL B, createPostUrl("FlowId", id) returns "B/?FlowId=id&amp;Action=webhook";
        /// the name and value are appended without escaping.
        /// </summary>
        private string createPostUrl(string parameterName, string parameterId)
        {
            string url = @Helpers.GetBaseUrlWithInstance();

            return url + "/?" + parameterName + "=" + parameterId +
                "&Action=webhook";
        }

        /// <summary>
        /// Every request carries the same three data entries: userid, password and outputtype set
        /// to Json.
        /// </summary>
        private static WebHookRequest GetRequest(string url, RequestType requestType)
        {
            var request = new WebHookRequest()
            {
                Type = requestType,
                Url = url,
            };
            
            request.Data.Add("userid", "admin@company.example");
            request.Data.Add("password", "<password>");
            request.Data.Add("outputtype", "Json");

            return request;
        }

        /// <summary>
        /// The trigger is saved under this ID and the action's EntityFolderID is set to it, which
        /// places the action in the trigger's folder.
        /// </summary>
        private string TestWebHookId = "Test Webhook Id";

        public void WebHookRun()
        {
            var trigger = new WebHookTrigger()
            {
                Name = "TestTrigger",
                Enabled = true,
                DataDefinitions = GetPlaceholderDataArray(),
            };
            WebHookService.SaveWebHookTrigger(trigger, TestWebHookId);

            var action = new WebHookAction()
            {
                EntityName = "test action",
                Url = createPostUrl("FlowId", integrationFlowId)
            };
            action.EntityFolderID = TestWebHookId;
            action.Store();

            // Saving the trigger must have created a folder with this ID whose ExtensionData is
            // the trigger; the three assertions check each part in turn.
            var folder = FolderService.Instance.GetByID(UserContextHolder.GetCurrent(), TestWebHookId);

            FrameworkUnitTestAssertion.AssertNotNull(folder, "Folder doesn't created");
            FrameworkUnitTestAssertion.AssertNotNull(folder.ExtensionData, "Folder data doesn't created");
            FrameworkUnitTestAssertion.Assert(folder.ExtensionData is WebHookTrigger, "wrong ExtensionData");

            // The trigger is taken from the stored folder, so the run uses what was saved rather
            // than the local object.
            trigger = (WebHookTrigger)folder.ExtensionData;

            // The three pairs match the names declared by GetPlaceholderDataArray.
            var result = trigger.Run(new[]
            {
                new DataPair("userid", "admin@company.example"),
                new DataPair("password", "<password>"),
                new DataPair("outputtype", "Json")
            });

            // An empty string counts as success; any other result is included in the failure
            // message.
            FrameworkUnitTestAssertion.Assert(result == "", $"Step failed url:{action.Url}, userid: admin@company.example, message: ${result}");

            // After the folder is deleted, both the folder lookup and the action query must come
            // back empty, so deleting the trigger folder has to remove its actions as well.
            FolderService.Instance.DeleteFolder(UserContextHolder.GetCurrent(), TestWebHookId, false);

            folder = FolderService.Instance.GetByID(UserContextHolder.GetCurrent(), TestWebHookId);

            var actions = Folder.GetEntitiesInFolder<WebHookAction>(TestWebHookId).ToArray();

            FrameworkUnitTestAssertion.AssertIsNull(folder, $"WebHook Trigger folder doesn't deleted");
            FrameworkUnitTestAssertion.Assert(actions.Length == 0, "WebHook Actions doesn't deleted");
        }

        private PlaceholderData[] GetPlaceholderDataArray()
        {
            return new[]
            {
                GetPlaceholderData("userid", typeof(string)),
                GetPlaceholderData("password", typeof(string)),
                GetPlaceholderData("outputtype", typeof(string))
            };
        }

        /// <summary>
        /// Each field may be null, and its CLR type is wrapped in QuameVex as the data type.
        /// </summary>
        private PlaceholderData GetPlaceholderData(string name, Type type)
        {
            return new PlaceholderData()
            {
                CanBeNull = true,
                DataName = name,
                DataType = new TorveNor.Design.Flow.Mapping.QuameVex(type)
            };
        }

        /// <summary>
        /// Expects a folder with this fixed ID to already exist and hold a WebHookTrigger; it runs
        /// the trigger with a single "test" pair whose value is empty and requires an empty result.
        /// </summary>
        private void TriggerWebHookWithDefinedDataType()
        {
          var folder = FolderService.Instance.GetByID(UserContextHolder.GetCurrent(), "8f5469ad-712e-11eb-b16f-9078415702be");
          var trigger = (WebHookTrigger)folder.ExtensionData;

          var result = trigger.Run(new[]
            {
                new DataPair("test", ""),
            });
            FrameworkUnitTestAssertion.Assert(result == "", "Trigger failed to execute with an exception " + result);
        }
    }
}
