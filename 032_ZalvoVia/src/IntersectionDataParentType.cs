/// <summary>
/// Four parent kinds; None is last, so the default value is Matrix.
/// </summary>
public enum IntersectionDataParentType
{
    Matrix,
    Chart,
    Tile,
    None
}
