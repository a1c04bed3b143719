/*
 * Whether an outcome is required, optional or not used, with Required as the default.
 */
namespace TorveNor.ServiceLayer
{
    public enum OutcomeType
    {
        Required,
        Optional,
        NotUsed
    }
}
