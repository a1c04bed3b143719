using System.IO;
using System.Xml.Serialization;
using TorveNor.ServiceLayer;

namespace JaltaTec.UnitTests.Tests.Design.Integration
{
    /// <summary>
    /// Connection strings of the outside databases the integration tests use, read from
    /// IntegrationSettings.xml beside the server's Settings.xml. Without that file every string is
    /// empty, and the tests that need one report it as missing.
    /// </summary>
    public class IntegrationSettings
    {
        private const string SETTINGS_FILE_NAME = "IntegrationSettings.xml";

        public string MsSqlConnectionString { get; set; }

        public string PostgreConnectionString { get; set; }

        public static IntegrationSettings GetSettings()
        {
            string path = Path.Combine(BaseDirectoryConstant.BaseDirectory, SETTINGS_FILE_NAME);
            if (!File.Exists(path))
            {
                return new IntegrationSettings();
            }
            using (FileStream stream = File.OpenRead(path))
            {
                return (IntegrationSettings)new XmlSerializer(typeof(IntegrationSettings)).Deserialize(stream);
            }
        }
    }
}
