/*
 * Lists the two layouts a calendar can take: landscape or portrait.
 */
namespace TorveNor.Design.Form.ComponentData.Composite.DesignDriven.LookAndFeelBased.DateTimeControl
{
    public enum CalendarOrientation
    {
		Landscape,
        Portrait
    }
}
