/*
 * Generic OK/Cancel child window whose body, reached through EditorContent or
 * DialogContent.Content, holds a color or gradient panel. The buttons set DialogResult, which
 * callers check in their Closed handlers before applying the panel's value.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

using NorbeTix.UI.Controls;

namespace NorbeTix.UI.Themes
{
    public partial class EditThemeElement : SilverChildWindow
    {
        public EditThemeElement()
        {
            ThemeManager.SetStyleKey(window.Content, "ThemeResourceWindow");
            InitializeComponent();
        }

        private void OnOkButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }

        private void OnCancelButtonClick(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
        }

        public object EditorContent
        {
            get
            {
                return DialogContent.Content;
            }
            set
            {
                DialogContent.Content = value;
            }
        }
    }
}
