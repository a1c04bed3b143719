/*
 * Enumerations for layout sizing behavior and for horizontal and vertical cell positions.
 */
namespace Decisions.UnitTests.Web.PageModels.Controls.Layouts
{
    public enum ResizeType { Fixed, Grow, Resize }
}

namespace JaltaTec.UnitTests.Web.PageModels.Controls.Layouts
{
    public enum HorizontalCell { Left, Right }

    public enum VerticalCell { Top, Bottom }
}
