/*
 * Component configured from a string-to-object dictionary of settings.
 */
using System.Collections.Generic;

namespace NorbeTix.UI.Core
{
    public interface IConfigurableComponent
    {
        void Configure(Dictionary<string, object> data);
    }
}
