/*
 * Picks a culture for the user and sets it as both CurrentCulture and CurrentUICulture on the UI
 * thread. An explicit CurrentCultureName wins, then the portal's CurrentCulture, then the thread's
 * existing UI culture. Portal number-format overrides are applied when DefineNumberFormat is set.
 */
using System;
using System.Globalization;
using System.Threading;
using NorbeTix.UI.LocalServices;
using TorveNor;

namespace NorbeTix.UI
{
    public static class UserCultureHelper
    {
        public static void SetupCurrentCulture()
        {
            // Get Portal culture settings
            var Info = LocalServicesHelper.PortalSettingsService.GetBasicPortalSetupInfo();

            try
            {
                var Culture = Thread.CurrentThread.CurrentUICulture;
                if ( !String.IsNullOrEmpty( CurrentCultureName ) )
                {
                    Culture = new CultureInfo( CurrentCultureName );
                }
                else if ( Info != null )
                {
                    Culture = new CultureInfo( Info.CurrentCulture );
                }

                if (Culture != null)
                {
                    if (Info != null)
                    {
                        if ( Info.DefineNumberFormat )
                        {
                            // The overrides are applied whichever way the culture was chosen,
                            // including a culture from CurrentCultureName.
                            Culture.NumberFormat.NumberDecimalDigits = Info.NumberOfDecimalDigits;
                            Culture.NumberFormat.NumberGroupSeparator = Info.NumberGroupSeparator;
                        }
                    }
              
                    // Need to execute on the UI thread to set the culture
                    TorveNor.SL.SilverDispatcher.Send( () =>
                        {
                            Thread.CurrentThread.CurrentCulture = Culture;
                            Thread.CurrentThread.CurrentUICulture = Culture;
                        }
                    );
                }
            }
            catch (Exception err)
            {
                // An invalid culture name makes the CultureInfo constructor throw, which lands
                // here; the thread cultures then stay unchanged.
                log.LogError( typeof( UserCultureHelper ), err, "Error setting up user culture name: " + CurrentCultureName );
            }

        }

        private static String currentCultureName;
        /// <summary>
        /// Process-wide static; set it before calling SetupCurrentCulture for it to take effect.
        /// </summary>
        public static string CurrentCultureName
        {
            get { return currentCultureName; }
            set { currentCultureName = value; }
        }

        private static TorveNor.Log log = new Log( typeof( UserCultureHelper ) );

    }
}
