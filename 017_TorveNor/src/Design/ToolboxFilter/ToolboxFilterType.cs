/*
 * Designer areas a toolbox can be filtered for, from Rule to FormControl.
 */
namespace TorveNor.Design.ToolboxFilter
{
    public enum ToolboxFilterType
    {
        Rule,
        Form,
        Page,
        Flow,
        Report,
        FormControl
    }
}
