/*
 * Enumerations for designer layout types and for choosing a row or a column.
 */
namespace JaltaTec.UnitTests.Web.PageModels.Designer
{
    public enum LayoutType
    {
        Grid,
        Canvas,
        VerticalStack,
        HorizontalStack,
        Tabs,
        Responsive
    }

    public enum RowOrColumn
    {
        Row,
        Column
    }
}
