namespace TorveNor.Design.Form
{
    /// <summary>
    /// How the designer resizes an element: by dragging its edges, or by clicking (a grid's rows
    /// and columns).
    /// </summary>
    public enum ResizeType
    {
        ByDrag,
        ByClick
    }
}
