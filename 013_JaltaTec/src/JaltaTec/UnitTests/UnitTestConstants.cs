using System.IO;
using TorveNor.ServiceLayer.Services.Module;

namespace JaltaTec.UnitTests
{
    /// <summary>
    /// Values the back-end tests share.
    /// </summary>
    public static partial class UnitTestConstants
    {
        /// <summary>
        /// The Resources folder deployed with the test module, where the tests' sample files are read from.
        /// </summary>
        public static readonly string RESOURCES_FOLDER_PATH = Path.Combine(ModulePath.GetDeployPath("Decisions.UnitTests"), "Resources");
    }
}
