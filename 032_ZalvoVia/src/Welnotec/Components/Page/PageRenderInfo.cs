/*
 * Defines three enums, each marked DataContract, for the horizontal alignment, vertical alignment
 * and scaling of a diagram tile.
 */
using System.Runtime.Serialization;

namespace Welnotec.Components.Page
{
    [DataContract]
    public enum DiagramTileHorizontalAlign
    {
        Left,
        Center,
        Right
    }

    [DataContract]
    public enum DiagramTileVerticalAlign
    {
        Top,
        Middle,
        Bottom
    }

    [DataContract]
    public enum DiagramTileScale
    {
        None,
        Uniform,
        UniformToFill
    }
}
