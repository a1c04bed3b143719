/// <summary>
/// Holds a nullable length with a unit type and three flags; no constructor sets the flags, so they
/// stay false unless assigned.
/// </summary>
public class GridLength
{
    public GridLength()
    {

    }

    public GridLength(double? val)
    {
        Value = val;
    }

    public GridLength(double value, GridUnitType unitType)
    {
        Value = value;
        GridUnitType = unitType;
    }

    public GridUnitType GridUnitType { get; set; }
    public bool IsAuto { get; set; }
    public bool IsStar { get; set; }
    public bool IsAbsolute { get; set; }
    public double? Value { get; set; }
}
