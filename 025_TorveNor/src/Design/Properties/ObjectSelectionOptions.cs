/*
 * DefineOrPick is 3, the numeric sum of Define (1) and Pick (2).
 */
namespace TorveNor.Design.Properties {
    public enum ObjectSelectionOptions : int {
        Define = 1,
        Pick = 2,
        DefineOrPick = 3,
    }
}
