using System.Collections.Generic;

namespace Welnotec.Components
{
    /// <summary>
    /// A component whose server form data for a rule can also carry the input data it was given.
    /// </summary>
    public interface IControlInputDataProvider
    {
        /// <summary>
        /// The component value as server form data, together with its input data.
        /// </summary>
        IDictionary<string, object> GetServerDataWithInputData();
    }
}
