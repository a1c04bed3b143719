/*
 * Formats a span held as separate year, month and day counts into readable text, and reads two
 * time zones: the signed-in root user's account zone and the portal's system zone.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using System;

namespace TorveNor.Utilities
{
    public class Duration
    {
        public int Years { get; set; }
        public int Months { get; set; }
        public int Days { get; set; }

        /// <summary>
        /// Each positive part adds its count with a singular or plural unit, so Years 1, Months 0,
        /// Days 3 yields "1 year 3 days" and Years 2 alone yields "2 years " with a trailing space;
        /// zero or negative parts are skipped, and if none remain the text is "less than a day".
        /// </summary>
        public override string ToString()
        {
            string result = string.Empty;
            if (Years > 0)
            {
                result = string.Format("{0} {1} ", Years, (Years == 1 ? "year" : "years"));
            }
            if (Months > 0)
            {
                result += string.Format("{0} {1} ", Months, (Months == 1 ? "month" : "months"));
            }
            if (Days > 0)
            {
                result += string.Format("{0} {1}", Days, (Days == 1 ? "day" : "days"));
            }
            if (string.IsNullOrEmpty(result))
            {
                result = "less than a day";
            }
            return result;
        }
    }
    public class DateUtilitiesFetcher
    {
        public TimeZoneInfo UserTimeZone
        {
            get
            {
                // Returns null when there is no root user context or that context has no account,
                // so callers must handle a missing zone.
                if(UserContextHolder.GetRootUserContext() == null)
                {
                    return null;
                }
                AbstractUserContext uc = UserContextHolder.GetRootUserContext();
                if (uc.GetAccount() == null)
                {
                    return null;
                }
                return uc.GetAccount().GetUserTimeZone();
            }
        }
        

        public TimeZoneInfo SystemTimeZone
        {
            get
            {
                return ModuleSettingsAccessor<PortalSettings>.Instance.GetSystemTimeZone();
            }
        }


    }
}
