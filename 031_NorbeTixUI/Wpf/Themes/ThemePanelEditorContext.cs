// The theme panels' EditorContext: their .xaml names a ThemeEditorContext resource, which WPF's markup compiler
// does not turn into a field as Silverlight's does; it is read and replaced here under the same key
namespace NorbeTix.UI.Themes
{
    public partial class BrushesPanel
    {
        private ThemeEditorContext EditorContext
        {
            get { return (ThemeEditorContext)this.Resources["EditorContext"]; }
            set { this.Resources["EditorContext"] = value; }
        }
    }

    public partial class ConstantsPanel
    {
        private ThemeEditorContext EditorContext
        {
            get { return (ThemeEditorContext)this.Resources["EditorContext"]; }
            set { this.Resources["EditorContext"] = value; }
        }
    }

    public partial class FontsPanel
    {
        private ThemeEditorContext EditorContext
        {
            get { return (ThemeEditorContext)this.Resources["EditorContext"]; }
            set { this.Resources["EditorContext"] = value; }
        }
    }

    public partial class ImagesPanel
    {
        private ThemeEditorContext EditorContext
        {
            get { return (ThemeEditorContext)this.Resources["EditorContext"]; }
            set { this.Resources["EditorContext"] = value; }
        }
    }
}
