/*
 * Define is 1 and Pick is 2, so DefineOrPick is 3, both bits set.
 */
namespace TorveNor.Design.Properties
{
    public enum ObjectSelectionOptions
    {
        Define = 1,
        Pick = 2,
        DefineOrPick = Define | Pick
    }
}
