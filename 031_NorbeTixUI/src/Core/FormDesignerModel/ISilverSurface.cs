namespace NorbeTix.UI.Core.FormDesignerModel
{
    /// <summary>
    /// A design surface; the form surface is one.
    /// </summary>
    public interface ISilverSurface
    {
    }
}
