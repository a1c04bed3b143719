/*
 * Internal enum of three packing modes, numbered 0, 1 and 2 in declaration order.
 */
namespace CyroTec.Data.DataStore
{
    enum AutoPackType
    {
        References,
        Full,
        None
    }
}
