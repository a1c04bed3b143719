/*
 * Stores, loads and removes page bytes by element id; loads report through a background worker,
 * and cached loads take an optional timestamp.
 */
using NorbeTix.UI.Workers;

namespace NorbeTix.UI.LocalServices
{
    public interface ILocalPagesService
    {
        void StoreLocalPage(string elementId, byte[] buffer);
        byte[] LoadPage(string elementId, IBackgroundWorker worker);
        byte[] LoadPageFromCache(string elementId, long? timeStamp, IBackgroundWorker worker);
        
        void RemoveLocalPage(string elementId);
    }
}
