namespace Welnotec.Components
{
    /// <summary>
    /// How far the development of a component has come.
    /// </summary>
    public enum DevelopmentState
    {
        Complete
    }
}
