/*
 * Wraps a value together with a date-time format for display. Only the client direction works: the
 * value is returned as formatted text, and converting back to a server value throws
 * NotSupportedException.
 */
using System;
using System.Globalization;
using TorveNor.ServiceLayer;

namespace TorveNor.Utilities.Data;

public class DefaultDateTimeFormatSubProperty : IContextProviderCheckAndChangeValue
{
    private object value;
    private DateTimeFormat format;
    public object ConvertToClientValue()
    {
        return ToString();
    }

    public object ConvertToServerValue()
    {
        throw new NotSupportedException();
    }
    
    public DefaultDateTimeFormatSubProperty(object value, DateTimeFormat format)
    {
        this.value = value;
        this.format = format;
    }

    public override string ToString()
    {
        string formattedValue = value.ToString();
        // Non-date values keep their plain ToString. Date values are formatted with a clone of the
        // root user's culture and the format string that CultureHelper picks for format.
        if (FormatUtilities.IsDateTime(value.GetType()))
        {
            CultureInfo currentCulture = (CultureInfo)NumberFormatCultureAccessor.GetDefaultCulture().Clone();
            
            string formatString = CultureHelper.GetDateTimeFormatString(format, currentCulture);

            formattedValue = CultureHelper.ApplyFormat(value, currentCulture, formatString).ToString();
        }
        return formattedValue;
    }
}
