using TorveNor;
using TorveNor.Data.ORMapper;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorveNor.Design.Flow;
using System.Runtime.Serialization;
using TorveNor.Design.ConfigurationStorage.Attributes;
using Decisions.OAuth;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Flow.Mapping;
using System.Web.Script.Serialization;
using TorveNor.ServiceLayer.Services.OAuth.OAuth2;
using TorveNor.ServiceLayer.Services.ContextData;


namespace Decisions.HubSpot
{
    /// <summary>
    /// Flow step that builds a timeline event as hand-assembled JSON and sends it with PUT to the
    /// app's timeline event endpoint for the selected token.
    /// </summary>
    [AutoRegisterStep("Create Timeline Event", "Integration/HubSpot")]
    [DataContract]
    [Writable]
    public class CreateEventStep : ISyncStep, IDataConsumer, IDataProducer
    {
        public const string PATH_ERROR = "Error";
        public const string PATH_DONE = "Done";

        /// <summary>
        /// These constants are both the input names shown in the designer and the keys read from
        /// StepStartData in Run, so renaming one changes both.
        /// </summary>
        public const string INPUT_EVENT_ID = "Event Id";
        public const string INPUT_EVENT_TYPE_ID = "Event Type Id";
        public const string INPUT_APPLICATION_ID = "HubSpot App Id";
        public const string INPUT_OBJECT_ID = "Object Id to Attach Event";
        public const string INPUT_EMAIL = "Email to Attach Event";

        [WritableValue]
        private bool useEmail = true;

        [WritableValue]
        private bool specifyEventId = false;

        [WritableValue]
        private string tokenId;

        [WritableValue]
        private string[] extraDataNames = null;

        #region Public Properties

        /// <summary>
        /// Only the Done path is offered; a failure in the HTTP call surfaces as an exception, not
        /// as a path.
        /// </summary>
        public OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                return new OutcomeScenarioData[] { new OutcomeScenarioData(PATH_DONE) };
            }
        }

        /// <summary>
        /// This property is used to determine whether modifications will be made
        /// on the data inside the HubSpot account according to Email or Object Id.
        /// If true, Data consumption will be shown the next time you connect the
        /// step in flow.
        /// </summary>
        [DataMember]
        public bool AttachEventToEmail
        {
            get
            {
                return useEmail;
            }
            set
            {
                useEmail = value;
            }
        }

        [DataMember]
        public bool SpecifyEventId
        {
            get
            {
                return specifyEventId;
            }
            set
            {
                specifyEventId = value;
            }
        }

        /// <summary>
        /// This property is used to specify the Hubspot account to modify the data
        /// Consumes the data that was stored inside the OAUTH storage.
        /// </summary>
        [TokenPicker()]
        public string Token
        {
            get
            {
                return tokenId;
            }
            set
            {
                tokenId = value;
            }
        }

        [DataMember]
        public string[] ExtraDataNames
        {
            get
            {
                return extraDataNames;
            }
            set
            {
                extraDataNames = value;
            }
        }

        /// <summary>
        /// Rebuilt on every read, so toggling AttachEventToEmail, SpecifyEventId or ExtraDataNames
        /// changes the inputs the designer asks for. Run reads the same keys, so the two must stay
        /// in step.
        /// </summary>
        public DataDescription[] InputData
        {
            get
            {
                List<DataDescription> properties = new List<DataDescription>();

                // check whether the email will be used or object id for the selection of input data
                if(useEmail)
                    properties.Add(new DataDescription(typeof(string), INPUT_EMAIL));
                else
                    properties.Add(new DataDescription(typeof(string), INPUT_OBJECT_ID));

                if (specifyEventId)
                    properties.Add(new DataDescription(typeof(string), INPUT_EVENT_ID));

                properties.Add(new DataDescription(typeof(string), INPUT_APPLICATION_ID));
                properties.Add(new DataDescription(typeof(string), INPUT_EVENT_TYPE_ID));

                // Each extra data name becomes a string input of the same name, which Run then
                // reads back by that name.
                if(extraDataNames != null)
                {
                    foreach (var item in extraDataNames)
                    {
                        properties.Add(new DataDescription(typeof(string), item));
                    }
                }

                return properties.ToArray();

                
            }
        }

        #endregion

        #region Public Methods

        public ResultData Run(StepStartData data)
        {
            StringBuilder eventBuilder = new StringBuilder();

            eventBuilder.Append("{");

            // When SpecifyEventId is off, no Event Id input is declared, the lookup yields null
            // and a new GUID becomes the event id.
            String eventObjId = (data[INPUT_EVENT_ID] as string);
            if (eventObjId == null)
                eventObjId = Guid.NewGuid().ToString();

            eventBuilder.Append("\"id\":\"").Append(eventObjId).Append("\",");
            // Unlike the other values, the event type id is written without quotes, so the input
            // must already be valid JSON, such as a number.
            eventBuilder.Append("\"eventTypeId\":").Append(data[INPUT_EVENT_TYPE_ID]).Append(",");
            // Exactly one of email or objectId is sent, matching the single input declared by
            // InputData.
            if(useEmail)
                eventBuilder.Append("\"email\":\"").Append(DataTypes.HubSpotDataType.EscapeJsonString(Convert.ToString(data[INPUT_EMAIL]))).Append("\",");
            else
                eventBuilder.Append("\"objectId\":\"").Append(DataTypes.HubSpotDataType.EscapeJsonString(Convert.ToString(data[INPUT_OBJECT_ID]))).Append("\",");

            // Builds "extraData":{"a":"1","b":"2"}. The closing quote of each value comes from the
            // separator or from the final "\"}", so with a single name it is just "\"}". Values
            // are escaped as JSON string content.
            if (extraDataNames != null && extraDataNames.Length > 0)
            {
                eventBuilder.Append("\"extraData\":{");
                for (int i = 0; i < extraDataNames.Length; i++)
                {
                    eventBuilder.Append("\"").Append(extraDataNames[i]).Append("\":\"").Append(DataTypes.HubSpotDataType.EscapeJsonString(Convert.ToString(data[extraDataNames[i]])));
                    if (i + 1 < extraDataNames.Length)
                        eventBuilder.Append("\",");
                }
                eventBuilder.Append("\"}");
            }
            else
            {
                // Without extra data the email or objectId entry is last, so its "," is dropped.
                eventBuilder.Length--;
            }

            eventBuilder.Append("}");

            string jsonBuild = eventBuilder.ToString();

            // The application id is inserted straight into the path, and the response body is
            // discarded.
            HubSpotAdvancedSteps.HubSpotUpdateData(tokenId,
                $"/integrations/v1/{data[INPUT_APPLICATION_ID]}/timeline/event", 
                            jsonBuild, "PUT");


            return new ResultData(PATH_DONE);
        }

        #endregion
    }

}
