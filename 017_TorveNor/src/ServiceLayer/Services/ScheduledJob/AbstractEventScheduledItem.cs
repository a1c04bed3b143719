using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;

namespace TorveNor.ServiceLayer.Services.ScheduledJob
{
    /// <summary>
    /// Base of the event handlers an event schedule runs. FlowId is the flow the event hands its
    /// data to; when the item has none, the event schedule gives it its own before running it.
    /// ScheduledItemsFactory lists the subclasses as event handlers, apart from the scheduled
    /// items.
    /// </summary>
    [Writable]
    public abstract class AbstractEventScheduledItem : IScheduledItem
    {
        [WritableValue]
        private string flowId;

        [PropertyHidden]
        public string FlowId
        {
            get { return flowId; }
            set { flowId = value; }
        }

        public abstract void RunScheduledItem();

        public abstract string ShortTypeName { get; }

        public virtual bool IsHidden
        {
            get { return false; }
        }
    }
}
