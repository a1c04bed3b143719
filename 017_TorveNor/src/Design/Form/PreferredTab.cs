namespace TorveNor.Design.Form
{
    /// <summary>
    /// The designer toolbox tab a legacy component is listed on first; None lists it on no tab of
    /// its own.
    /// </summary>
    public enum PreferredTab
    {
        None,
        Basic
    }
}
