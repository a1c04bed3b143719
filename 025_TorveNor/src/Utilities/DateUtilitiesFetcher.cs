/*
 * Exposes a user time zone and a system time zone as properties; both getters return null.
 */
using System;
using TorveNor.Utilities.Data;

namespace TorveNor.Utilities
{
    #region calendar

    public class DateUtilitiesFetcher
    {
        public TimeZoneInfo UserTimeZone {
            get {
                return null;
            }
        }
        public TimeZoneInfo SystemTimeZone {
            get {
                return null;
            }
        }
    }   
    #endregion
}
