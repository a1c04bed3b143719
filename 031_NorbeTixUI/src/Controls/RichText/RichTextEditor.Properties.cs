/*
 * Exposes editor settings by forwarding them to the inner rich text box and toolbar, with
 * AllowFormatting also toggling toolbar visibility.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using System.Windows.Ink;
using System.Windows.Controls.Primitives;
using C1.Silverlight.SpellChecker;

namespace NorbeTix.UI.Controls.RichText
{
    public partial class RichTextEditor
    {
        /// <summary>
        /// Starts true, so UpdateToolbarStyle shows a templated toolbar unless formatting has been
        /// turned off.
        /// </summary>
        private bool allowFormatting = true;

        #region Properties

        public bool AllowFormatting
        {
            get
            {
                return allowFormatting;
            }
            set
            {
                // Visibility changes only when the value actually changes.
                if (allowFormatting != value)
                {
                    this.allowFormatting = value;
                    this.richToolbar.Visibility = this.allowFormatting ? Visibility.Visible : Visibility.Collapsed;
                }
            }
        }

       
        public bool IsReadOnly
        {
            get { return this.rte.IsReadOnly; }
            set 
            {
                this.rte.IsReadOnly = value;
            }
        }

        public bool AllowWrapping
        {
            // Reads true only for Wrap; any other wrapping value reads false.
            get { return this.rte.TextWrapping == TextWrapping.Wrap; }
            set { this.rte.TextWrapping = value ? TextWrapping.Wrap : TextWrapping.NoWrap; }
        }

        public string PlainText
        {
            get { return this.rte.Text; }
            set { this.rte.Text = value; }
        }

        /// <summary>
        /// Set by the insert-link and insert-image handlers when their dialog window opens.
        /// </summary>
        private bool ignoreLostFocus;
        public bool IgnoreLostFocus
        {
            get { return ignoreLostFocus; }
        }
        #endregion
    }
}
