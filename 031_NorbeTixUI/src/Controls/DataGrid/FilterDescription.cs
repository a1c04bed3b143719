/*
 * A value type describing a text filter on one property of an item: the property name, the text to
 * look for and an optional composite format. Applies reads the property by reflection, formats the
 * value and does a case-insensitive substring match. Equality and hashing use only the name and
 * the value, so two descriptions that differ only in Format compare equal.
 */
using System;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Security;
using System.Security.Cryptography;

namespace NorbeTix.UI.Controls.DataGrid
{
    public struct FilterDescription
    {
        private string propertyName;
        private string propertyValue;
        private string format;

        public FilterDescription( string propertyName, string propertyValue, string format )
        {
            this.propertyName = propertyName;
            this.propertyValue = propertyValue;
            this.format = format;
        }

        public string PropertyName
        {
            get
            {
                return propertyName;
            }
            set
            {
                propertyName = value;
                OnPropertyChanged( "PropertyName" );
            }
        }

        public string PropertyValue
        {
            get
            {
                return propertyValue;
            }
            set
            {
                propertyValue = value;
                OnPropertyChanged( "PropertyValue" );
            }
        }

        public string Format
        {
            get
            {
                return format;
            }
            set
            {
                format = value;
                OnPropertyChanged( "Format" );
            }
        }

        public bool Applies( object target )
        {
            // The lookup uses the target's runtime type. If that type has no property with this
            // name, the filter does not apply.
            PropertyInfo info = target.GetType().GetProperty( PropertyName );
            if ( info != null )
            {
                object value = info.GetValue( target, null );
                string valueString = string.Empty;
                if ( value != null )
                    valueString = format != null ? string.Format( format, value ) : value.ToString();


                // A blank formatted value never matches. Otherwise an empty PropertyValue matches
                // any non-blank value, because IndexOf of an empty string returns 0. Example: the
                // value "Paris" with PropertyValue "AR" matches.
                if ( !string.IsNullOrWhiteSpace( valueString ) && PropertyValue != null && valueString.IndexOf( PropertyValue, StringComparison.OrdinalIgnoreCase ) >= 0 )
                    return true;

            }

            return false;
        }

        // equality operators.

        public static bool operator ==( FilterDescription a, FilterDescription b )
        {
            // Strings are compared with ordinal, case-sensitive equality, and null is not equal to
            // the empty string.
            return a.PropertyName == b.PropertyName && a.PropertyValue == b.PropertyValue;
        }

        public static bool operator !=( FilterDescription a, FilterDescription b )
        {
            return !( a == b );
        }

        public override bool Equals( object obj )
        {
            return obj is FilterDescription && ( this == (FilterDescription)obj );
        }

        public override int GetHashCode()
        {
            // Hashes the same two fields that == compares, so equal descriptions always get equal
            // hashes.
            return ( PropertyName ?? string.Empty ).GetHashCode() ^ ( PropertyValue ?? string.Empty ).GetHashCode();
        }

        public override string ToString()
        {
            return string.Format( "{0} = {1}", propertyName, propertyValue );
        }

        /// <summary>
        /// Empty, so the property setters only store the value.
        /// </summary>
        private void OnPropertyChanged( string propertyName ) { }
    }
}
