using System.IO;
using TorveNor.ServiceLayer.Services.Module;
using TorveNor.ServiceLayer.Utilities;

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

        /// <summary>
        /// Credentials of the de-DE account that UnitTestInitializer makes at boot (GERMAN ACCOUNT).
        /// </summary>
        public static PasswordCredentialsUserContext GermanAccountUserContext
        {
            get { return new PasswordCredentialsUserContext { UserID = "german@company.example", Password = "<password>" }; }
        }
    }
}
