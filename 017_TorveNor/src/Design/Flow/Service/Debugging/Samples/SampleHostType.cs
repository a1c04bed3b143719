/*
 * Lists the three element kinds a SampleHost can reference.
 */
namespace TorveNor.Design.Flow.Service.Debugging.Samples
{
    public enum SampleHostType
    {
        Flow,
        Rule,
        MatrixRule
    }
}
