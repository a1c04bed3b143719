/*
 * Four file watcher filters; All is value 0 and therefore the default.
 */
namespace TorveNor.ServiceLayer.Services.Events
{
    public enum FileWatcherFilter
    {
        All,
        Documents,
        Images,
        Specified
    }
}
