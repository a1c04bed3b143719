/*
 * A C1Run that shows a field extension as its label in square brackets and can read that label
 * back out of bracketed text. The label and the ID are filled in lazily on first read: the label
 * from Text and the ID from the run's Id.
 */
using System;
using System.Windows.Controls;
using C1.Silverlight.RichTextBox.Documents;
using System.Text.RegularExpressions;

namespace NorbeTix.UI.Controls.RichText.Internal
{
    public class FieldExtensionUIElement: C1Run
    {
        private const string               LABEL_REGEX   = "^\\[(.+)\\]$";

        private              string        label;
        private              string        extensionId;

        #region Properties

        public String Label
        {
            // The result is cached after the first read. If Text is not bracketed, the empty
            // string is cached, so later changes to Text are not re-read.
            get { return label ?? ( label = GetLabelFromText()); }
            set
            {
                label = value;
                // Setting a label rewrites both Id and Text. For example, the label "Name" gives
                // the Text "[Name]".
                UpdateVisual();
            }
        }
        
        public String FieldExtensionID
        {
            get { return extensionId ?? ( extensionId = this.Id ); }
            set { extensionId = value; }
        }

        #endregion
        #region Private part

        private void UpdateVisual()
        {
            this.Id = FieldExtensionID;
            this.Text = String.Format( "[{0}]", label );
        }

        private String GetLabelFromText()
        {
            if ( !String.IsNullOrEmpty( Text ) )
            {
                Regex labelRegex = new Regex( LABEL_REGEX, RegexOptions.Singleline );
                if ( labelRegex.IsMatch( Text ) )
                    return labelRegex.Match( Text ).Groups[1].Value.Trim();
            }
            return String.Empty;
        }
        #endregion
    }
}
