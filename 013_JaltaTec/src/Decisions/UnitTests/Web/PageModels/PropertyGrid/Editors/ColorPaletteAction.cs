/*
 * Names the actions available on an entry in a color palette editor.
 */
namespace Decisions.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public enum ColorPaletteAction { Edit, Left, Right, Remove }
}
