using System.Linq;
using System.Xml.Serialization;

namespace TorveNor.Utilities.FrameworkUnitTests
{
    public enum FrameworkUnitTestType
    {
        /// <summary>
        /// Converted from original built in Unit Tests. These will run every time the Basic Unit Runner is constructed (for ease of use).
        /// </summary>
        Native,
        /// <summary>
        /// Test kinds other than Native.
        /// </summary>
        NUnit,
        JS
    }

    
}
