using System.Globalization;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities;

namespace RalroRel.Models
{
    /// <summary>
    /// Gives the portal settings of the instance and the date formats they set.
    /// </summary>
    public class PortalSettingsModel
    {
        private readonly CultureInfoModel cultureInfoModel;

        public PortalSettingsModel(CultureInfoModel cultureInfoModel)
        {
            this.cultureInfoModel = cultureInfoModel;
        }

        public PortalSettings PortalSettings
        {
            get { return PortalSettingsService.GetInternalPortalSettings(); }
        }

        /// <summary>
        /// The short date pattern of the user's culture (without a user, the portal's date format)
        /// followed by the portal's time format.
        /// </summary>
        public string GetDateTimeFormat()
        {
            PortalSettings portalSettings = PortalSettings;
            CultureInfo culture = cultureInfoModel.GetUserCulture();
            string dateFormat = culture != null ? culture.DateTimeFormat.ShortDatePattern : portalSettings.DateFormat.GetFormatsString();
            return dateFormat + portalSettings.TimeFormat.GetFormatsString();
        }
    }
}
