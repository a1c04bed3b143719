namespace Welnotec.Components.Page
{
    /// <summary>
    /// How an overridden action button is shown: as the action defines it, as a primary button
    /// or as a minor one.
    /// </summary>
    public enum ActionButtonOverrideType
    {
        Default,
        Primary,
        Minor
    }
}
