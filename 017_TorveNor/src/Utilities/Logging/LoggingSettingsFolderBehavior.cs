using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Utilities.Logging
{
    /// <summary>
    /// Settings folder for the logging configuration.
    /// </summary>
    public class LoggingSettingsFolderBehavior : SystemFolderBehavior
    {
    }
}
