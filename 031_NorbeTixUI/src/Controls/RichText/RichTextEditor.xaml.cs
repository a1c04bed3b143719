/*
 * Connects the editor to its XAML: InitializeComponent loads the markup once, guarded by
 * _contentLoaded. It then looks up LayoutRoot, rte and richToolbar by name for the other partial
 * files to use.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using NorbeTix.UI.Controls.RichText.Internal;
using C1.Silverlight.RichTextBox;
using C1.Silverlight.RichTextBox.Documents;
using C1.Silverlight.SpellChecker;

namespace NorbeTix.UI.Controls.RichText
{
    public partial class RichTextEditor : ContentControl
    {
        internal Grid LayoutRoot;
        internal C1.Silverlight.RichTextBox.C1RichTextBox rte;
        internal C1.Silverlight.RichTextBox.C1RichTextBoxToolbar richToolbar;
        private bool _contentLoaded;

        [System.Diagnostics.DebuggerNonUserCode]
        public void InitializeComponent()
        {
            if (_contentLoaded)
                return;
            _contentLoaded = true;
            System.Windows.Application.LoadComponent(this, new System.Uri("/Decisions.SL.UI;component/Controls/RichText/RichTextEditor.xaml", System.UriKind.Relative));
            this.LayoutRoot = (Grid)this.FindName("LayoutRoot");
            this.rte = (C1.Silverlight.RichTextBox.C1RichTextBox)this.FindName("rte");
            this.richToolbar = (C1.Silverlight.RichTextBox.C1RichTextBoxToolbar)this.FindName("richToolbar");
        }
    }
}
