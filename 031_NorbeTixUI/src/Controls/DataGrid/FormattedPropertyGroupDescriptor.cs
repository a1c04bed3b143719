/*
 * A property group description whose group names can come from a composite format string instead
 * of the raw property value.
 */
using System;
using System.Windows.Data;
using System.Globalization;

namespace NorbeTix.UI.Controls.DataGrid
{
    public class FormattedPropertyGroupDescriptor : PropertyGroupDescription
    {
        private string _stringFormat;
        private CultureInfo _culture;

        public FormattedPropertyGroupDescriptor(string propertyName, string stringFormat)
            : this(propertyName, stringFormat, null)
        {

        }

        public FormattedPropertyGroupDescriptor(string propertyName, string stringFormat, CultureInfo culture)
            : base(propertyName)
        {
            _stringFormat = stringFormat;
            _culture = culture;
        }

        /// <summary>
        /// If the format is non-empty and the value is non-null, the name is the value formatted
        /// with the call's culture, or with the stored culture when the call passes null. For
        /// example, "{0:yyyy}" groups dates by year. In every other case the base class supplies
        /// the name.
        /// </summary>
        public override object GroupNameFromItem(object item, int level, CultureInfo culture)
        {
            object groupName = null;

            // Use format
            if (!string.IsNullOrEmpty(_stringFormat))
            {
                object itemValue = Extenders.GetValue(item, this.PropertyName);
                if(itemValue != null)
                    groupName = String.Format(culture ?? _culture, this._stringFormat, itemValue);
            }

            // If no format, use default behavior
            if (groupName == null)
            {
                groupName = base.GroupNameFromItem(item, level, culture);
            }

            return groupName;
        }
    }
}
