namespace TorveNor.ServiceLayer.Actions
{
    /// <summary>
    /// Primary is 0, so an unset value counts as primary.
    /// </summary>
    public enum ActionDisplayType
    {
        Primary,
        Secondary,
        None
    }
}
