/*
 * Panel for theme constants; its SetEditorContext only stores the given context in its
 * EditorContext property.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;

namespace NorbeTix.UI.Themes
{
    public partial class ConstantsPanel : UserControl
    {
        public ConstantsPanel()
        {
            InitializeComponent();
        }

        public void SetEditorContext(ThemeEditorContext editorContext)
        {
            EditorContext = editorContext;
        }
    }
}
