/*
 * Two mail protocols: Pop3 as 0 and the default, then Imap as 1.
 */
namespace TorveNor.ServiceLayer.Services.Events
{
    public enum MailType
    {
        Pop3,
        Imap
    }
}
