/*
 * Email body format: automatic, HTML, or plain text.
 */
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.CoreSteps
{
    public enum EmailContentType
    {
        Auto,
        HTML,
        Plain
    }
}
