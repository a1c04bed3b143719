/*
 * Loads form bytes directly or from cache, with a timestamp and a reporting worker.
 */
using NorbeTix.UI.Workers;

namespace NorbeTix.UI.LocalServices
{
    public interface IFormsCacheService
    {
        byte[] LoadFormData(string elementId, IBackgroundWorker worker);
        byte[] LoadFormDataFromCache(string elementId, long? timeStamp, IBackgroundWorker worker);
        
    }
}
