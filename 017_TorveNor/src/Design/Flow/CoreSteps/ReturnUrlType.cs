/*
 * Return URL kind: HTML, automatic, or Silverlight.
 */
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreSteps
{
    public enum ReturnUrlType
    {
        Html,
        Auto,
        Silverlight
    }
}
