/*
 * Supplies the window id string tied to persisting a popup's size.
 */
namespace NorbeTix.UI.Controls
{
    public interface IPersistPopupSize
    {
        string WindowId { get; }
    }
}
