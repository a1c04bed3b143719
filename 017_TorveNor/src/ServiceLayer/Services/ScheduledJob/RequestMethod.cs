/*
 * Enumerates the GET and POST request methods in the scheduled job namespace.
 */
namespace TorveNor.ServiceLayer.Services.ScheduledJob
{
    public enum RequestMethod
    {
        GET,
        POST,
    }
}
