using System.Collections.Generic;
using System.Windows;

namespace NorbeTix.UI.Core
{
    /// <summary>
    /// The running client application: its ISilverApplication, its start parameters, whether the
    /// server has answered and whether the application is shutting down.
    /// </summary>
    public static class SilverUtils
    {
        public static ISilverApplication SilverApplication
        {
            get { return Application.Current as ISilverApplication; }
        }

        /// <summary>
        /// Set once the client events handler has received events from the server.
        /// </summary>
        public static bool IsZALVOVEXAvailable { get; set; }

        public static bool IsApplicationShutingDown
        {
            get { return Application.Current == null || Application.Current.Dispatcher.HasShutdownStarted; }
        }

        /// <summary>
        /// The application's start parameter of that name, or defaultValue when it is not given.
        /// </summary>
        public static string GetHostParameter(string key, string defaultValue)
        {
            ISilverApplication application = SilverApplication;
            string value;
            if (application == null || application.InitParameters == null || key == null || !application.InitParameters.TryGetValue(key, out value))
                return defaultValue;
            return value;
        }
    }
}
