/*
 * Explicit values 0 and 1 select inflating or deflating a size.
 */
namespace TorveNor.Design.Form
{
    public enum ExpandType
    {
        Inflate = 0,
        Deflate = 1
    }
}
