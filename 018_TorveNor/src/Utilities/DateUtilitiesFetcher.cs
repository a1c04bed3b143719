/*
 * Exposes user and system time zone properties, both of which always return null.
 */
using System;

namespace TorveNor.Utilities
{
    public class DateUtilitiesFetcher
    {
        public TimeZoneInfo UserTimeZone { get { return null; } }
        public TimeZoneInfo SystemTimeZone { get { return null; } }
    }
}
