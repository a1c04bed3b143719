using System;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.SearchFilters;

namespace Decisions.Exchange
{
    /// <summary>
    /// Flow type of Exchange event handlers: each event of a handler's subscription starts the flow
    /// with the event type, the folder it happened in, the folder an item moved from, and when.
    /// </summary>
    public class ExchangeNotificationFlowBehavior : DefaultFlowBehavior
    {
        public override string Name
        {
            get { return "Exchange Event Handler Flow"; }
        }

        /// <summary>
        /// The inputs are fixed by ProcessInputDeclaration, so they are not shown for editing.
        /// </summary>
        public override bool ShowFlowInputs => false;

        public override bool IsUserSettable => false;

        /// <summary>
        /// The supplied inputs are ignored; the names match the data the subscription passes.
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(Flow flow, DataDescription[] inputData)
        {
            return new DataDescription[]
            {
                new DataDescription(typeof(string), "EventType", false),
                new DataDescription(typeof(string), "ExchangeFolder", false),
                new DataDescription(typeof(string), "OldExchangeFolder", false),
                new DataDescription(typeof(DateTime), "Timestamp", false)
            };
        }
    }

    public class ExchangeNotificationFlowBehaviorFilter : BaseElementBehaviorFilter
    {
        public ExchangeNotificationFlowBehaviorFilter() : base(typeof(ExchangeNotificationFlowBehavior).FullName)
        {
        }
    }
}
