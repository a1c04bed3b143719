/*
 * Places UI elements over target elements at given coordinates, moves or offsets them later, and
 * removes them one at a time, per target or all at once.
 */
using System.Windows;
using System.Windows.Controls;

namespace NorbeTix.UI.Adorners
{
    public interface IAdornerLayer
    {
        void AddAdorner(UIElement target, UIElement adorner, double positionX, double positionY);
        void UpdateAdorner(UIElement adorner, double positionX, double positionY);

        void EnsureAdorner(UIElement target, UIElement adorner, double positionX, double positionY);
        void SetAdornerOffsets(UIElement adorner, double offsetX, double offsetY, double offsetWidth, double offsetHeight);

        void RemoveAllAdorners();
        void RemoveAdorner(UIElement adorner);
        void RemoveAdorners(UIElement target);
    }
}
