/*
 * Enumerations for control settings: data grid modes, HTML display mode, image fit, preview
 * placement, and how validation is displayed and outlined.
 */
namespace JaltaTec.UnitTests.Web.PageModels.Controls
{
    public enum AdvancedDataGridMode
    {
        InfoOnly,
        SingleSelect,
        MultipleSelect,
        InlineEdit,
        OutputAll
    }

    /// <summary>
    /// Shares member names with AdvancedDataGridMode, but the numbers differ from PropertyGridEdit
    /// on; OutputAll is 4 there and 5 here, so convert between the two by name, not by number.
    /// </summary>
    public enum DataGridMode
    {
        InfoOnly,
        SingleSelect,
        MultipleSelect,
        InlineEdit,
        PropertyGridEdit,
        OutputAll
    }

    public enum HtmlDisplayMode
    {
        Dialog,
        Inline,
        InlineEmbed
    }

    public enum ImageFit
    {
        ActualSize,
        VerticalStretch,
        HorizontalStretch,
        FitToFrame
    }

    public enum Preview
    {
        None,
        Outside,
        RightSide,
        Inline,
        Tooltip
    }

    public enum ValidationDisplay
    {
        IconAndText,
        Icon,
        Text
    }

    public enum ValidationOutline
    {
        Surround,
        Underline,
        Off,
        None
    }
}
