/*
 * Lists the possible sources of an annotation's actions, including none.
 */
namespace TorveNor.Design.Flow.Annotations
{
    public enum ActionSource
    {
        NoActions,
        Flow,
        MetricDefinition,
    }
}
