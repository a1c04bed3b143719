/*
 * Names three action sources: none, the flow, or a metric definition.
 */
namespace TorveNor.Design.Flow.Annotations
{
    public enum ActionSource
    {
        NoActions,
        Flow,
        MetricDefinition
    }
}
