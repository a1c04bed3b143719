/*
 * A C1 run that stores a data field key and shows it as "[key]". Setting FieldKey rewrites Text.
 * Reading FieldKey before any set parses the key out of the existing Text.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using C1.Silverlight.RichTextBox;
using C1.Silverlight.RichTextBox.Documents;
using NorbeTix.UI.Providers;
using System.Text.RegularExpressions;

namespace NorbeTix.UI.Controls.RichText.Internal
{
    public class DataFieldUIElement : C1Run
    {
        const String FIELD_REGEX = @"^\[(.+)\]$";

        private String fieldKey;

        public DataFieldUIElement()
        {
        }


        public String FieldKey
        {
            get
            {
                // The parsed result is cached, including an empty string, so later changes to Text
                // are not re-read. For example, Text "[ City ]" gives "City", while "[]" gives ""
                // because .+ needs at least one character.
                if (fieldKey == null)
                {
                    fieldKey = GetFieldKeyFromText();
                }
                return fieldKey;
            }
            set
            {
                fieldKey = value;
                UpdateVisual();
            }
        }
        private String GetFieldKeyFromText()
        {
            if (!String.IsNullOrEmpty(this.Text))
            {
                Regex re = new Regex(FIELD_REGEX, RegexOptions.Singleline);
                if (re.IsMatch(this.Text))
                {
                    return re.Match(this.Text).Groups[1].Value.Trim();
                }
            }
            return String.Empty;
        }
        private void UpdateVisual()
        {
            this.Text = String.Format("[{0}]", fieldKey);
        }

    }
}
