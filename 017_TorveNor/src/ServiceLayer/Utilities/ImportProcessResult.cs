/*
 * Two import results: continue, or skip.
 */
namespace TorveNor.ServiceLayer.Utilities
{
    public enum ImportProcessResult
    {
        Continue,
        Skip
    }
}
