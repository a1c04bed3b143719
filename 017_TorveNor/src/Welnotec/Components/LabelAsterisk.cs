namespace Welnotec.Components
{
    /// <summary>
    /// When a label shows the required-field asterisk of its validation source.
    /// </summary>
    public enum LabelAsterisk
    {
        Never
    }
}
