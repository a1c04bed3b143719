/*
 * Complete is 0 and the default; KeepContents is the other option.
 */
namespace TorveNor.ServiceLayer.Services.Folder
{
    public enum DeleteOptions
    {
        Complete,
        KeepContents
    }
}
