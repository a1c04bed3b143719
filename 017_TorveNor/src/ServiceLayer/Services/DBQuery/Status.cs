/*
 * Query run states; Running is value 0, so a default Status reads as Running.
 */
namespace TorveNor.ServiceLayer.Services.DBQuery
{
    public enum Status
    {
        Running,
        Finished,
        Error,
        Cancelled
    } // enum Status
}
