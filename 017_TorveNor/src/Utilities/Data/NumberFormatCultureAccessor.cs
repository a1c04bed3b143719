/*
 * Exposes the root user context's culture and the default number group separator through two
 * static pass-through methods.
 */
using System.Globalization;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.Utilities.Data;

internal class NumberFormatCultureAccessor
{
    internal static CultureInfo GetDefaultCulture()
    {
        return UserContextHolder.GetRootUserContext().GetUserCulture();
    }

    internal static string GetDefaultNumberGroupSeparator()
    {
        return CultureHelper.GetDefaultNumberGroupSeparator();
    }
}
