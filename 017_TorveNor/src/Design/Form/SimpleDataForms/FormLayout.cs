namespace TorveNor.Design.Form.SimpleDataForms
{
    /// <summary>
    /// How a generated simple form lays out its fields: on a canvas or in a grid, each with the
    /// labels left of the controls or above them.
    /// </summary>
    public enum FormLayout
    {
        CanvasLabelLeft,
        CanvasLabelTop,
        GridLabelLeft,
        GridLabelTop
    }
}
