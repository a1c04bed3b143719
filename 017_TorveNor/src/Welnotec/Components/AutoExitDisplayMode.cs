namespace Welnotec.Components
{
    /// <summary>
    /// What a timer exit shows while it counts down: nothing set yet (None), nothing at all
    /// (Invisible), an abort button (Abortable), the timer, or both timer and abort button.
    /// </summary>
    public enum AutoExitDisplayMode
    {
        None,
        Invisible,
        Abortable,
        Timer,
        Both
    }
}
