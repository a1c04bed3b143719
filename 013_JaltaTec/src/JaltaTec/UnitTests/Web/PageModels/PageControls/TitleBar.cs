/*
 * Title bar sizes and primary or secondary action categories.
 */
namespace JaltaTec.UnitTests.Web.PageModels.PageControls
{
    public enum TitleBarStyle { Small, Large }
    public enum ActionCategory { Primary, Secondary }
}
