/*
 * Defines the flow type used as a message queue handler. Whatever inputs the flow declares, it
 * gets a fixed input set: the message, the handler id, a list of header pairs and a routing key.
 * These inputs are hidden from the flow's input display.
 */
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics.CodeAnalysis;
using TorveNor;
using TorveNor.Design;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps;
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities;
using TorveNor.ServiceLayer;

namespace TorveNor.Data.Messaging
{
    public class MessageQueueFlowBehavior : DefaultFlowBehavior
    {
        public override string Name
        {
            get
            {
                return "Message Queue Handler Flow";
            }
        }


        public override bool ShowFlowInputs { get { return false; } }
        public override bool IncludeInRecentResults { get { return true; } }

       
        /// <summary>
        /// The declared inputData is ignored and these four inputs always replace it, so a handler
        /// flow can rely on the names Message and HandlerId being present.
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            return new DataDescription[]
            {
                new DataDescription(typeof(MessageQueueMessage), "Message"),
                new DataDescription(typeof(string), "HandlerId"),
                new DataDescription(typeof(DataPair), "Headers", isList: true),
                new DataDescription(typeof(string), "RoutingKey"),
            };
        }

        public override string GetDescription()
        {
            return "A process used with our messaging system. This is a flow that can be subscribed to a message queue and will handle each message from that queue as the queue receives the message. This flow will run as the Decisions system and not as a user. This flow type needs to be used with a messaging module from the Features page.";
        }
    }
}
