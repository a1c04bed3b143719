/*
 * Wraps one webhook trigger run as a background thread job. The trigger's RunAsync builds the job
 * with its data pairs, and AddToQueue schedules it for the current time. Run executes the trigger
 * and always records the outcome as an integration activity. Save and Read persist the job id, the
 * trigger's entity id and the serialized data pairs under matching keys, so a queued job can be
 * stored and rebuilt.
 */
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using static TorveNor.Design.ConfigurationStorage.DataGraph;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.IntegrationActvities;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.IO;

namespace TorveNor.Design.WebHooks
{
    public class WebHookThreadJob : IThreadJob
    {
        /// <summary>
        /// These defaults give an empty data set and a blank trigger until the second constructor
        /// or Read replaces them.
        /// </summary>
        private DataPair[] dataPair = new DataPair[0];
        private WebHookTrigger webHookTrigger = new WebHookTrigger();

        public string Id { get; set; } = SequentialGuid.NewGuid().ToString();

        public WebHookThreadJob() { }

        public WebHookThreadJob(WebHookTrigger webHookTrigger, DataPair[] dataPair)
        {
            this.dataPair = dataPair;
            this.webHookTrigger = webHookTrigger;
        }
        public void AddToQueue()
        {
            ThreadJobService.AddToQueue(DateUtilities.Now(), this, "Run WebHook Trigger");
        }

        public void Run()
        {
            // Any non-empty text marks the run as failed. That text is either the message the
            // trigger returns, such as a disabled notice or the names of failed actions, or an
            // exception's message.
            string error = "";
            try
            {
                error = this.webHookTrigger.Run(this.dataPair);
            }
            catch (Exception ex)
            {
                error = ex.Message;
            }
            finally
            {
                // Sits in finally so that success and failure are both logged. The user recorded
                // is the current context's string form, or System when there is none.
                IntegrationActivityService.PostIntegrationActivity(
                    "Trigger WebHook",
                    this.webHookTrigger.Name,
                    this,
                    UserContextHolder.GetCurrent() == null ? "System" : UserContextHolder.GetCurrent().ToString(),
                    DateUtilities.Now().AddDays(30),
                    error != "",
                    error,
                    (int)TimeSpan.FromDays(1).TotalSeconds);
            }
        }

        /// <summary>
        /// Wrapper that lets the data pair array pass through ObjectGraphSerializer as a writable
        /// object.
        /// </summary>
        [Writable()]
        private class DataPairValues
        {
            [WritableValue()]
            public DataPair[] Data { get; set; }
        }
        public void Read(ReadStream stream)
        {
            this.Id = stream.GetValue<string>("_id");
            // The trigger is not stored whole; it is looked up again from the entity id that Save
            // wrote.
            webHookTrigger = WebHookHelper.GetTrigger(stream.GetValue<string>("_webhookId"), false);

            using (MemoryStream dataStream = new MemoryStream((byte[])stream.GetValue("_mappedData", typeof(byte[]))))
            {
                this.dataPair = ObjectGraphSerializer.Deserialize<DataPairValues>(dataStream.ToArray(), ReferenceUpdatePolicy.ForceUpdate).Data;
            }
        }

        public void Save(WriteStream stream)
        {
            stream.Add("_id", Id);
            stream.Add("_webhookId", webHookTrigger.EntityId);
            using (MemoryStream mappedDataStream = new MemoryStream())
            {
                byte[] mappedData = ObjectGraphSerializer.Serialize(new DataPairValues() { Data = this.dataPair });
                stream.Add("_mappedData", mappedData);
            }
        }
    }
}
