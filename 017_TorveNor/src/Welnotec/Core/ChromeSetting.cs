namespace Welnotec.Core
{
    /// <summary>
    /// The chrome around an element opened by URL (Chrome= query value): NotSet when the URL gives
    /// none, Enable for the portal's top bar with the user and slogan, Fixed for a small fixed top
    /// bar, Box for the element alone.
    /// </summary>
    public enum ChromeSetting
    {
        NotSet,
        Enable,
        Fixed,
        Box
    }
}
