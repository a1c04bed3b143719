/*
 * Three file actions, numbered 0 to 2 in order: Delete, Move and Rename.
 */
namespace TorveNor.ServiceLayer.Services.Events
{
    public enum FileOption
    {
        Delete,
        Move,
        Rename
    }
}
