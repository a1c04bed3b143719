/*
 * Pick, create or edit actions for an entity property editor.
 */
namespace JaltaTec.UnitTests.Web.PageModels.PropertyGrid.Editors
{
    public enum EntityAction { Pick, Create, Edit }
}
