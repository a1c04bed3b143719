/*
 * Whether an object is defined, picked or either. DefineOrPick is 3, equal to Define plus Pick.
 */
namespace TorveNor.Design.Properties
{
    public enum ObjectSelectionOptions
    {
        Define = 1,
        Pick = 2,
        DefineOrPick = 3
    }
}
