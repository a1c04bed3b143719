/*
 * Kinds of code file: data type, data service, action type, or interface.
 */
namespace TorveNor.Utilities
{
    public enum CodeFileType
    {
        DataType,
        DataService,
        ActionType,
        Interface
    }
}
