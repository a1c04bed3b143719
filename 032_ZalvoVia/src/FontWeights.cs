/// <summary>
/// Ten font weight names; their order does not rank stroke thickness.
/// </summary>
public enum FontWeights
{
    Black,
    Bold,
    ExtraBold,
    ExtraLight,
    Light,
    Normal,
    Medium,
    SemiBold,
    SemiLight,
    Thin
}
