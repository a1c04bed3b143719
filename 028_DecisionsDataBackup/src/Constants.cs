/*
 * Groups two service name strings and one install folder path as public compile-time constants.
 */
namespace Decisions.DataBackup
{
    public class Constants
    {
        public const string SERVICE_NAME = "DranoFen";
        public const string SERVICE_WATCHER_NAME = "DranoFenWatcher";
        /// <summary>
        /// The verbatim string keeps backslashes as literal path separators rather than escapes.
        /// </summary>
        public const string INSTALLED_LOCATION = @"C:\Program Files\Decisions\DranoFen";
    }
}
