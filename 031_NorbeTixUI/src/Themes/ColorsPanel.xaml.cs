/*
 * Wraps a list of theme colors and exposes its ListBox as ColorList, so the brush selection dialog
 * can read its selection and hook its Loaded event.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using NorbeTix;
using NorbeTix.UI.Utilities;
using NorbeTix.UI.Controls;
using TorveNor.ServiceLayer.Services.Theme;

namespace NorbeTix.UI.Themes
{
    public partial class ColorsPanel : UserControl
    {
        public ColorsPanel()
        {
            InitializeComponent();
        }

        public bool ShowSelectedItemOptions { get; set; }

        public ListBox ColorList
        {
            get
            {
                return colors;
            }
        }
    }
}
