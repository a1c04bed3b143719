/*
 * Holds a webhook's settings as extension data on a folder: its name, enabled flag, system flag
 * and the data definitions it expects. A run matches the provided data pairs against those
 * definitions and appends EventName and EventDate. It then passes the result to every
 * WebHookAction stored under this trigger's entity id and returns their failures as one message.
 * RunAsync defers that work to a WebHookThreadJob, and GetDataFormat renders the expected payload
 * shape as indented JSON for display.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;
using static TorveNor.Design.ConfigurationStorage.DataGraph;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.validation.Rules;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using TorveNor.ServiceLayer.Services.IntegrationActvities;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using TorveNor.Design.Flow;
using System.IO;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Interface;

namespace TorveNor.Design.WebHooks
{
    [Writable()]
    [ORMEntity()]
    [Exportable()]
    [ExtensionForType(typeof(Folder))]
    [CategoryClassification(1, new[] { "WebHook Parameters" })]
    public class WebHookTrigger : AbstractEntityExtensionData, INotifyPropertyChanged
    {
        public WebHookTrigger() { }

        public WebHookTrigger(bool isSystem)
        {
            this.IsSystem = isSystem;
        }

        [ORMField()]
        private string name;
        [ORMField()]
        private bool isSystem;
        [ORMField()]
        private byte[] dataDefinitions;
        [ORMField()]
        private bool enabled = true;

        public event PropertyChangedEventHandler PropertyChanged;

        // Can only be set through the constructor; Name and DataDefinitions refer to it through
        // PropertyHiddenByValue.
        public bool IsSystem
        {
            get => isSystem;
            private set => isSystem = value;
        }

        [PropertyClassification(new[] { "WebHook Parameters" }, "Name", 10)]
        [PropertyHiddenByValue("IsSystem", true, true)]
        [EmptyStringRule("Name is Required")]
        [ExcludeInDescription]
        [DataMember]
        public string Name
        {
            get => name;
            set {
                this.name = value;
                OnPropertyChanged();
            }
        }

        [PropertyClassification(new[] { "WebHook Parameters" }, "Enabled", 12)]
        [DataMember]
        public bool Enabled
        {
            get => enabled;
            set
            {
                this.enabled = value;
                OnPropertyChanged();
            }
        }

        [DataMember]
        [PropertyClassification(new[] { "WebHook Parameters" }, "Data Definitions", 13)]
        [PropertyHiddenByValue("IsSystem", true, true)]
        public PlaceholderData[] DataDefinitions
        {
            // Kept as serialized bytes and deserialized on every read. A trigger whose definitions
            // were never set yields an empty array.
            get
            {
                if (this.dataDefinitions == null)
                {
                    return new PlaceholderData[0];
                }

                return ObjectGraphSerializer.Deserialize<DataDefinitionsValues>(this.dataDefinitions, ReferenceUpdatePolicy.ForceUpdate).Data;
            }
            set
            {
                // Serializes the whole array, wrapped in DataDefinitionsValues, and raises
                // PropertyChanged for DataDefinitions.
                this.dataDefinitions = ObjectGraphSerializer.Serialize(new DataDefinitionsValues() { Data = value });
                OnPropertyChanged();
            }
        }

        // Returns at once. The run itself happens when the queued job executes, and its result
        // reaches only the integration activity log.
        public void RunAsync(DataPair[] dataPairs)
        {
            WebHookThreadJob job = new WebHookThreadJob(this, dataPairs);
            job.AddToQueue();
        }

        public string Run(DataPair[] dataPairs)
        {
            // A disabled trigger returns a message instead of throwing, and the thread job counts
            // that non-empty text as a failure.
            if (this.Enabled == false)
            {
                return $"WebHook {this.Name} is Disabled";
            }
            // Throws when a required definition has no matching pair, and this happens before any
            // action runs.
            List<DataPair> mappedData = this.BuildDataToSend(dataPairs);

            // Get WebHookActions in this trigger folder
            List<WebHookAction> webHookActions = Folder.GetEntitiesInFolder<WebHookAction>(this.EntityId).ToList();

            
            string errorMessage = "";

            // Every action runs even after another one fails, and failed names are joined in
            // order. For example, if actions A and B fail, the result is "Failed to run Actions:
            // A, B". An empty string means every action succeeded or there were no actions.
            webHookActions.ToList().ForEach(step =>
            {
                if (!step.Run(mappedData))
                {
                    if (errorMessage == "")
                    {
                        errorMessage = $"Failed to run Actions: {step.EntityName}";
                    }
                    else
                    {
                        errorMessage += $", {step.EntityName}";
                    }
                }
            });

            return errorMessage;
        }

        // Builds the payload in definition order. Each definition takes the first provided pair
        // with the same name, and provided pairs that match no definition are dropped. A null
        // input counts as no pairs.
        private List<DataPair> BuildDataToSend(DataPair[] providedData)
        {
            if (providedData == null)
            {
                providedData = new DataPair[0];
            }
            List<DataPair> dataToSend = new List<DataPair>();
            foreach (PlaceholderData dataDefinition in this.DataDefinitions)
            {
                DataPair dataPair = providedData.FirstOrDefault(dp => dp.Name == dataDefinition.DataName);
                if (dataPair == null)
                {
                    // A missing required value throws LoggedException, while a missing optional
                    // value is sent as an empty string.
                    if (dataDefinition.CanBeNull == false)
                    {
                        throw new LoggedException($"Data '{dataDefinition.DataName}' is required");
                    }
                    else
                    {
                        dataPair = new DataPair(dataDefinition.DataName, "");
                    }
                }
                // A type mismatch, compared by full type name, only logs a warning and the value
                // is still sent. Null values skip the check.
                if (dataPair.OutputValue != null && dataPair.OutputValue.GetType().FullName != dataDefinition.DataType.GetTypeName())
                {
                    WebHookHelper.Log.Warn($"The passed data for {dataDefinition.DataName} is of type {dataPair.OutputValue.GetType()}, but expected type is {dataDefinition.DataType.GetTypeName()}");
                }
                dataToSend.Add(dataPair);
            }

            //Add any static data pairs
            dataToSend.Add(new DataPair("EventName", this.Name) );
            // EventName and EventDate are always appended after the definitions. A definition
            // using either name is not replaced, so both pairs would be sent.
            dataToSend.Add(new DataPair("EventDate", DateTime.Now));
            
            return dataToSend;
        }
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Generates an HTML string of JSON for the data format.
        /// </summary>
        public string GetDataFormat()
        {
            // Wraps the JSON in a pre element for HTML display. EscapeHtml makes the writer escape
            // HTML-sensitive characters inside strings such as definition names.
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("<pre>");
            using (JsonWriter writer = new JsonTextWriter(new StringWriter(stringBuilder)))
            {
                writer.Formatting = Formatting.Indented;
                writer.StringEscapeHandling = StringEscapeHandling.EscapeHtml;
                writer.WriteStartObject();
                this.WriteDataFormat(writer);
                writer.WriteEndObject();
            }
            stringBuilder.Append("</pre>");
            return stringBuilder.ToString();
        }
        // Writes one property per definition whose value is the definition's data type name rather
        // than real data. EventName then gets the current name and EventDate the current time as
        // sample values.
        internal void WriteDataFormat(JsonWriter writer)
        {
            JsonSerializer serializer = new JsonSerializer();
            foreach (PlaceholderData dataDefinition in this.DataDefinitions)
            {
                writer.WritePropertyName(dataDefinition.DataName);
                serializer.Serialize(writer, dataDefinition.DataType.Name);
            }
            writer.WritePropertyName("EventName");
            serializer.Serialize(writer, this.Name);
            writer.WritePropertyName("EventDate");
            serializer.Serialize(writer, DateTime.Now);
        }
        public override bool IsUserSettable => false;

        [Writable()]
        private class DataDefinitionsValues
        {
            [WritableValue()]
            public PlaceholderData[] Data { get; set; }
        }
        // True once at least one WebHookAction is stored under this trigger's entity id.
        public bool IsSetup()
        {
            return Folder.GetEntitiesInFolder<WebHookAction>(this.EntityId).Length != 0;
        }
    }
}
