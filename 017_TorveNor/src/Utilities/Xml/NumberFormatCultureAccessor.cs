using System;
using System.Globalization;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities.Data;

namespace TorveNor.Utilities.Xml
{
    /// <summary>
    /// The culture numbers are formatted with: the current user's culture, which carries the
    /// portal's defined number format when the portal defines one, else the culture of the thread.
    /// </summary>
    public static class NumberFormatCultureAccessor
    {
        public static CultureInfo GetDefaultCulture()
        {
            return CultureHelper.GetCurrentUserCulture() ?? CultureInfo.CurrentCulture;
        }

        /// <summary>
        /// The group separator to use where a culture has none: the portal's number group
        /// separator, or "," when it sets none.
        /// </summary>
        public static string GetDefaultNumberGroupSeparator()
        {
            string separator = ModuleSettingsAccessor<PortalSettings>.GetSettings()?.NumberGroupSeparator;
            return string.IsNullOrEmpty(separator) ? "," : separator;
        }
    }
}
