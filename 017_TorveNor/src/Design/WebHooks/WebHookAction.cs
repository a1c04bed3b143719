/*
 * ORM-persisted, exportable webhook action that lives in a folder restricted to the webhooks
 * folder id. It holds a URL, a request type, and header and body pairs; the pairs are stored as
 * serialized byte arrays through a private wrapper class and deserialized again on every property
 * read. Its entity actions offer editing, a JSON preview of the request data, and a test send.
 * Both Run overloads build a WebHookRequest and pass it to WebHookUtility.Send; the overload
 * taking event data lets configured Body pairs override event values of the same name.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Design.WebHooks;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Runtime.CompilerServices;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Utilities;
using Newtonsoft.Json;

namespace TorveNor.Design.WebHooks
{
    [ORMEntity]
    [DataContract]
    [Writable]
    [TorveNor.ServiceLayer.Utilities.Exportable]
    [RestrictEntityFolder("WEBHOOKS FOLDER ID", true)]
    [CategoryClassification(2, new string[] { "Action Parameters" })]
    public class WebHookAction : AbstractFolderEntity, INotifyPropertyChanged
    {
        // Primary key of the stored action; every persisted field also carries WritableValue.
        [ORMPrimaryKeyField]
        [WritableValue]
        string webHookActionId;

        [ORMField]
        [WritableValue]
        string url;

        [ORMField]
        [WritableValue]
        RequestType requestType;

        [PropertyHidden]
        public object requestResult;

        // Body and headers are persisted as serialized bytes, not as HttpDataPair arrays; the Body
        // and Headers properties convert them on each access.
        [ORMField]
        [WritableValue]
        byte[] body;

        [ORMField]
        [WritableValue]
        byte[] headers;

        [ExcludeInDescription]
        [PropertyHidden]
        public override bool ShowDescription
        {
            get
            {
                return false;
            }
        }

        [DataMember]
        [PropertyClassification(new string[]
        {
            "Action Parameters"
        }, "Name", 0)]
        [ExcludeInDescription]
        [EmptyStringRule("Name is Required")]
        public override string EntityName
        {
            get
            {
                return base.EntityName;
            }
            set
            {
                base.EntityName = value;
                this.OnPropertyChanged("EntityName");
            }
        }

        [DataMember]
        [RequiredProperty("URL is required")]
        [PropertyClassification(0, "URL", new string[] { "Action Parameters" })]
        [ExcludeInDescription]
        public string Url
        {
            get
            {
                return url;
            }
            set
            {
                url = value;
                this.OnPropertyChanged("Url");
            }
        }

        [DataMember]
        [RequiredProperty("Request Type is required")]
        [PropertyClassification(1, "Request Type", new string[] { "Action Parameters" })]
        [ExcludeInDescription]
        public RequestType WebhookRequestType
        {
            get
            {
                return requestType;
            }
            set
            {
                requestType = value;
                this.OnPropertyChanged("RequestType");
            }
        }

        // Each get deserializes a fresh array from the stored bytes, so changing an element of the
        // returned array has no effect until the whole array is assigned back. With no stored
        // bytes the getter returns null, which is why Run uses ?. for headers.
        [DataMember]
        [PropertyClassification(4, "Headers", new string[] { "Action Parameters" })]
        [ExcludeInDescription]
        public HttpDataPair[] Headers
        {
            get
            {
                if (headers == null)
                    return null;

                return ObjectGraphSerializer.Deserialize<HttpDataPairValues>(headers, DataGraph.ReferenceUpdatePolicy.ForceUpdate).Data;
            }
            set
            {
                // The array is wrapped in HttpDataPairValues so it is serialized as a member of a
                // Writable object.
                headers = ObjectGraphSerializer.Serialize(new HttpDataPairValues() { Data = value });
                this.OnPropertyChanged("Headers");
            }
        }

        [DataMember]
        [PropertyClassification(5, "Additional Data", new string[] { "Action Parameters" })]
        [ExcludeInDescription]
        public HttpDataPair[] Body
        {
            get
            {
                // Unlike Headers, an unset Body yields an empty array, so Run and GetDataFormat
                // enumerate it without a null check.
                if (body == null)
                    return new HttpDataPair[] { };

                return ObjectGraphSerializer.Deserialize<HttpDataPairValues>(body, DataGraph.ReferenceUpdatePolicy.ForceUpdate).Data;
            }
            set
            {
                body = ObjectGraphSerializer.Serialize(new HttpDataPairValues() { Data = value });
                this.OnPropertyChanged("Body");
            }
        }


        // Edit stores through UpdateWebHook. Test sends only the configured Body pairs and Headers,
        // with no event data.
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new List<BaseActionType>()
            {
                new EditObjectAction(typeof(WebHookAction), "Edit", "", null, "Edit WebHook Action", getValue: () => { return  this; }, setValue: this.UpdateWebHook){OkActionName="SAVE", CancelActionName=null},
                new DisplayHtmlTextAction("View Request Data", null, (context, entityID) => GetDataFormat()),
                new SimpleAction("Test", null, () => this.Run())
            }.ToArray();
        }

        // Receives the object from the edit dialog, whose getValue hands out this instance, and
        // stores it through a new DynamicORM. An object that is not an IORMEntity makes the cast
        // throw.
        public void UpdateWebHook(AbstractUserContext userContext, object webHook)
        {
            var dynamicORM = new DynamicORM();
            dynamicORM.Store((IORMEntity)webHook);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        public WebHookAction() { }

        // The property setters pass the name explicitly; CallerMemberName fills it only when it is
        // omitted.
        private void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
        // Test send: the request carries only this action's Body pairs and Headers.
        public bool Run()
        {
            WebHookRequest singleRequest = new WebHookRequest
            {
                Type = WebhookRequestType,
                Url = Url,
            };
            // Dictionary.Add throws on a repeated Body name, and Send is then never reached.
            // Headers use the indexer, so a repeated header name keeps its last value.
            this.Body.ToList().ForEach(d =>
            {
                singleRequest.Data.Add(d.Name, d.Value);
            });
            this.Headers?.ToList().ForEach(h => singleRequest.Headers[h.Name] = h.Value);
            return WebHookUtility.Send(singleRequest);
        }

        public bool Run(IEnumerable<DataPair> dataPair)
        {
            WebHookRequest singleRequest = new WebHookRequest
            {
                Type = WebhookRequestType,
                Url = Url,
            };
            // Event data goes in first with Add, so two event pairs with the same name throw.
            dataPair.ToList().ForEach(d =>
            {
                singleRequest.Data.Add(d.Name, d.OutputValue);
            });
            // Configured Body pairs then override event data of the same name. For example, event
            // {TaskName:"A"} with Body {TaskName:"B", Team:"X"} sends TaskName "B" and Team "X".
            this.Body.ToList().ForEach(item =>
            {
                if (singleRequest.Data.Any(p => p.Key == item.Name))
                {
                    singleRequest.Data[item.Name] = item.Value;
                }
                else
                {
                    singleRequest.Data.Add(item.Name, item.Value);
                }
            });
            this.Headers?.ToList().ForEach(h => singleRequest.Headers[h.Name] = h.Value);
            return WebHookUtility.Send(singleRequest);
        }

        // Builds an HTML preview of the JSON a request would carry: the trigger of this action's
        // folder writes its data format fields first, then each Body pair follows as a property.
        // GetTrigger is called with throwError set, so an action outside a trigger folder throws
        // here. The indented JSON is HTML-encoded before it is wrapped in pre tags.
        private object GetDataFormat()
        {
            WebHookTrigger trigger = WebHookHelper.GetTrigger(this.EntityFolderID, true);

            StringBuilder builder = new StringBuilder();
            builder.Append("<pre>");

            StringBuilder json = new StringBuilder();
            using (JsonWriter writer = new JsonTextWriter(new StringWriter(json)))
            {
                writer.Formatting = Formatting.Indented;

                JsonSerializer serializer = new JsonSerializer();

                writer.WriteStartObject();

                trigger.WriteDataFormat(writer);

                foreach (var dataPair in this.Body)
                {
                    writer.WritePropertyName(dataPair.Name);
                    serializer.Serialize(writer, dataPair.Value);
                }

                writer.WriteEndObject();
            }
            builder.Append(System.Net.WebUtility.HtmlEncode(json.ToString()));
            builder.Append("</pre>");
            return builder.ToString();
        }

        // Private wrapper that gives the pair array a Writable owner for ObjectGraphSerializer.
        [Writable]
        private class HttpDataPairValues
        {
            [WritableValue]
            public HttpDataPair[] Data { get; set; }
        }
    }
}
