using System.Runtime.Serialization;

namespace TorveNor.Design.Page.Layouts
{
    /// <summary>
    /// Base of the layout elements of an export: grids, canvases, stacks and borders.
    /// </summary>
    [DataContract]
    public abstract class ExportLayout : ExportElement
    {
    }
}
