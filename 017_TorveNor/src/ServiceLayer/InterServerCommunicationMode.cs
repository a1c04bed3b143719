/*
 * Protocol used between servers; the lowercase names make ToString yield http or https.
 */
namespace TorveNor.ServiceLayer
{
    public enum InterServerCommunicationMode
    {
        http,
        https
    }
}
