using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Dialogs;
using NorbeTix.UI.Controls;

namespace NorbeTix.UI.Themes
{
    public partial class GradientsPanel : ContentControl
    {
        #region Init - GradientsPanel

        /// <summary>
        /// Default ctor.
        /// </summary>
        public GradientsPanel() {
            this.InitializeComponent();
        }

        /// <summary>
        /// Gets or sets whether panel items with selection show additional options (select theme as full, select theme as full with custom color, Reset)
        /// </summary>
        public bool ShowSelectedItemOptions {
            // This only stores the flag; this class does not read it anywhere.
            get { return showSelectedItemOptions; }
            set { showSelectedItemOptions = value; }
        }

        #endregion

        #region Gets - GradientList

        /// <summary>
        /// Gets the list containing gradient colors.
        /// </summary>
        public ListBox GradientList
        {
            // Exposes the list control itself, so callers add items and handle selection on it
            // directly.
            get { return gradients;}
        }

        #endregion

        #region Misc Props

        private bool showSelectedItemOptions;

        #endregion
    }
}
