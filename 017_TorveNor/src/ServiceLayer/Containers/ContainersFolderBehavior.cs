/*
 * Adds an Execute Flow action to the containers folder and defines the object that action edits.
 * The object's properties drive a form where the user picks a message queue, a result queue and a
 * flow. Choosing a flow locks that choice and adds a second form section built from the flow's
 * input description. The object keeps the composite provider it was given so it can add that
 * section later. AddMessage then packs the choices and the entered data into a JSON message and
 * pushes it to the chosen queue.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Data.Messaging;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using Newtonsoft.Json;

namespace TorveNor.ServiceLayer.Containers
{
    public class ContainersFolderBehavior : DefaultFolderBehavior
    {
        public override BaseActionType[] GetFolderActions(Folder folder, BaseActionType[] proposedActions, EntityActionType[] types)
        {
            // The flow action is appended after the inherited actions and is shown as a primary
            // action.
            return base.GetFolderActions(folder, proposedActions, types)
                .ArrayAppend(new AddFlowMessageObjectAction("Execute Flow", "Executes flow in a container.")
                {
                    DisplayType = ActionDisplayType.Primary
                });
        }

        public class AddFlowMessageObject : INotifyPropertyChanged
        {
            private string messageQueue;
            private string flowId;
            private string resultQueue;
            /// <summary>
            /// Turns true on the first non-blank flow id and is never reset, so the input section
            /// is added at most once per object.
            /// </summary>
            private bool isFlowSet = false;
            private CompositeContextProvider provider;

            public event PropertyChangedEventHandler PropertyChanged;

            public AddFlowMessageObject(CompositeContextProvider provider)
            {
                this.provider = provider;
                // Registers itself under the name that AddFlowMessageObjectAction looks up when
                // the edit is saved.
                provider.AddProvider("Message Setup", new ReflectionContextProvider(this));
            }

            #region PROPERTIES

            [PropertyClassification(10, "Message Queue", new string[] { "Settings" })]
            [SelectStringEditor("MessageQueues", SelectStringEditorType.DropdownList, true)]
            [RequiredProperty("You must supply the message queue to post the flow execution info on.")]
            public string MessageQueue
            {
                get { return messageQueue; }
                set
                {
                    messageQueue = value;

                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(MessageQueue)));
                }
            }

            [PropertyClassification(30, "Flow", new string[] { "Settings" })]
            [TorveNor.Design.Properties.Attributes.ElementRegistrationPickerEditor(ElementType.Flow)]
            [PropertyHiddenByValue("IsFlowSet", true, true)]
            [RequiredProperty("You must select a flow to execute.")]
            public string FlowId
            {
                get { return flowId; }
                set
                {
                    flowId = value;

                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(FlowId)));

                    // A blank or whitespace id does not lock the flow, so clearing the field
                    // leaves the form unchanged.
                    if (!string.IsNullOrWhiteSpace(flowId))
                    {
                        FlowIdSet();
                    }
                }
            }

            /// <summary>
            /// Shows flowId read-only and ignores writes. It carries the opposite final
            /// PropertyHiddenByValue argument from FlowId, keyed on IsFlowSet, so that flag decides
            /// which of the two appears.
            /// </summary>
            [PropertyClassification(30, "Flow", new string[] { "Settings" })]
            [ReadonlyEditor]
            [PropertyHiddenByValue("IsFlowSet", true, false)]
            public string FixedFlowId
            {
                get { return flowId; }
                set { }
            }

            [PropertyClassification(20, "Post Result To", new string[] { "Settings" })]
            [SelectStringEditor("MessageQueues", SelectStringEditorType.DropdownList, true)]
            [RequiredProperty("You must supply the message queue to post the flow execution result on.")]
            public string ResultQueue
            {
                get { return resultQueue; }
                set
                {
                    resultQueue = value;

                    PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(ResultQueue)));
                }
            }

            [PropertyHidden]
            public string[] MessageQueues
            {
                // Rebuilt from the endpoint's queue list on each read, and both queue dropdowns
                // name this property as their source.
                get { return MessageServerEndpoint.AllQueues.Select(q => q.Name).ToArray(); }
            }

            [PropertyHidden]
            public bool IsFlowSet { get { return isFlowSet; } }

            #endregion

            #region METHODS

            private void FlowIdSet()
            {
                // This guard keeps a second non-blank id from adding a duplicate input section. A
                // later id still changes flowId, but the input fields stay those of the first
                // flow.
                if (isFlowSet) { return; }

                isFlowSet = true;

                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(nameof(IsFlowSet)));

                var flow = FlowEngine.GetFlow(flowId);
                // An unknown flow yields an empty description list, so the section is added with
                // no fields instead of failing.
                var inputData = flow?.InputData ?? new DataDescription[0];
                foreach (var p in inputData)
                {
                    // Input items without a category are grouped under "Input Data" in the
                    // generated form.
                    if (p.Categories == null) { p.Categories = new string[] { "Input Data" }; }
                }
                var data = SelveNo.GetEditableDynamicObjectContextProvider(
                    inputData
                );
                provider.AddProvider("Flow Input Data", data);
            }

            internal bool AddMessage(DataPair[] data)
            {
                // All three settings are required. A blank one, or a queue name with no match,
                // returns false instead of throwing.
                if (string.IsNullOrWhiteSpace(MessageQueue) || string.IsNullOrWhiteSpace(ResultQueue) || string.IsNullOrWhiteSpace(FlowId)) { return false; }
                var queue = MessageServerEndpoint.GetQueueByName(MessageQueue);
                if (queue == null) { return false; }

                // A new GUID serves as both message id and push key. ReplyQueue is the queue the
                // message is posted on, and ResultQueue names where the result should go.
                var message = new
                {
                    Id = System.Guid.NewGuid().ToString(),
                    ReplyQueue = MessageQueue,
                    ResultQueue = ResultQueue,
                    FlowId = FlowId,
                    Data = data.ToDictionary()
                };

                // Json.NET serializes the anonymous object into fields Id, ReplyQueue,
                // ResultQueue, FlowId and Data, with Data built from the entered pairs.
                queue.PushMessage(message.Id, JsonConvert.SerializeObject(message));

                return true;
            }

            #endregion
        }
    }
}
