using System.Collections.Generic;
using NorbeTix.UI.Contexts;

namespace NorbeTix.UI.Core
{
    /// <summary>
    /// Summary description for IComponentModel
    /// </summary>
    public interface IConfigurableComponent
    {
        /// <summary>
        /// Configures a component from a context and a loose key/value map.
        /// </summary>
        void Configure(ISilverContext context, Dictionary<string, object> data);
    }
}
