/// <summary>
/// Three selection modes; Extended comes first, so it is the default.
/// </summary>
public enum SelectionMode
{
    Extended,
    Multiple,
    Single
}
