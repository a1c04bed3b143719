using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace TorveNor.ServiceLayer.Services.ScheduledJob
{
    /// <summary>
    /// Provide a Context
    /// </summary>
    [Writable]
    public interface IContextProviderScheduledItem : IScheduledItem
    {
        /// <summary>
        /// Provider
        /// </summary>
        CompositeContextProvider Provider { get; set; }
    }
}
