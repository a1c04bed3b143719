/*
 * Which time zone times are translated into: the user's, the system's, or one specified
 * separately.
 */
using System.ComponentModel;
using TorveNor.Design;

namespace TorveNor.Design.Report
{
   public enum TimeTranslation
    {
        [Description("Users TimeZone")]
        UsersTimezone,
        [Description("System TimeZone")]
        SystemTimezone,
        [Description("Specify Timezone")]
        SpecifiedTimeZone
    }
}
