/*
 * Move directions and layout entity actions for flow helper editors.
 */
namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public enum MoveOrder { Up, Down }
    public enum LayoutEntityAction { MoveUp, MoveDown, MoreActions }
}
