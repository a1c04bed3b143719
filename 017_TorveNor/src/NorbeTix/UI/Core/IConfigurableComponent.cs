using System.Collections.Generic;
using NorbeTix.UI.Contexts;

namespace NorbeTix.UI.Core
{
    public interface IConfigurableComponent
    {
        /// <summary>
        /// Values are untyped objects, so implementers must cast each entry they read by key.
        /// </summary>
        void Configure(Dictionary<string, object> data);
    }
}
