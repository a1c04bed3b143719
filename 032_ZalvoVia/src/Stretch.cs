/// <summary>
/// Four stretch modes; the default value is Fill, not None.
/// </summary>
public enum Stretch
{
    Fill,
    None,
    Uniform,
    UniformToFill
}
