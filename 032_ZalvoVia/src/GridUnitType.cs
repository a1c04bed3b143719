/// <summary>
/// Three grid sizing units, Auto, Pixel and Star, valued 0 to 2.
/// </summary>
public enum GridUnitType
{
    Auto,
    Pixel,
    Star
}
