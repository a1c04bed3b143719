/*
 * Initialization step run with a background worker.
 */
using NorbeTix.UI.Workers;

namespace NorbeTix.UI.Core
{
    public interface IPortalInitializer
    {
        void Run(IBackgroundWorker worker);
    }
}
