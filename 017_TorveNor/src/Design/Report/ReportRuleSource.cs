namespace TorveNor.Design.Report
{
    /// <summary>
    /// Where conditional formatting gets its styling.
    /// </summary>
    public enum ReportRuleSource
    {
		/// <summary>
		/// Processes over the CSS
		/// </summary>
        Rule,
		/// <summary>
		/// Uses a flow to get the background color
		/// </summary>
        ColorFlow,
		/// <summary>
		/// Uses a flow to get the icon
		/// </summary>
        IconFlow
    }
}
