/*
 * Filters elements down to those using KafkaKeyFlowBehavior, matched by that behavior type's full
 * name.
 */
using TorveNor.ServiceLayer.Services.SearchFilters;

namespace Decisions.Kafka
{
    public class KafkaKeyFlowBehaviorFilter : BaseElementBehaviorFilter
    {
        public KafkaKeyFlowBehaviorFilter() : base(typeof(KafkaKeyFlowBehavior).FullName)
        {
        }
    }
}
