namespace Welnotec.Components.Page.Activity
{
    /// <summary>
    /// Where the number of states shown before the panel expands comes from; MAX_NEVER never forces the expand.
    /// </summary>
    public enum MaxStatesMode
    {
        UseValuesFromService,
        MAX_NEVER
    }
}
