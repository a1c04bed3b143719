/*
 * Input mapping kinds with explicit values 0 to 4, so stored numbers stay fixed even if members
 * are reordered.
 */
namespace TorveNor.ProjectConversion
{
    public enum InputMappingType
    { 
        SelectValue = 0,
        Constant = 1,
        MergeText = 2,
        ArrayBuilder = 3,
        None = 4,
    }
}
