/*
 * Tests a boolean filter can apply: true, false, not empty, empty, or equality.
 */
namespace TorveNor.Design.Report.Service.FilterFactory
{
    public enum BooleanMatchType
    {
        IsTrue,
        IsFalse,
        IsNotEmpty,
        IsEmpty,
        Equals
    }
}
