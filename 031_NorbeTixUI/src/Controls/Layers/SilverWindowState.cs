/*
 * A layered window is either at normal size or maximized.
 */
namespace NorbeTix.UI.Controls.Layers
{
    public enum SilverWindowState
    {
        Normal,
        Maximized
    }
}
