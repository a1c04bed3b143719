namespace Welnotec.Components
{
    /// <summary>
    /// How the scale of a slider is labelled: the default numeric scale or custom labels.
    /// </summary>
    public enum SliderScaleType
    {
        Default,
        Custom
    }
}
