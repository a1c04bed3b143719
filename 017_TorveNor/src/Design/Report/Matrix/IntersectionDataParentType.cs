/*
 * Kind of parent that intersection data belongs to, or None.
 */
namespace TorveNor.Design.Report.Matrix
{
    public enum IntersectionDataParentType
    {
        Matrix,
        Chart,
        Tile,
        None
    }
}
