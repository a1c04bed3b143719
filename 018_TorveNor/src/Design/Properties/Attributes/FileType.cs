/*
 * Three file-kind choices: all types, image types or audio types.
 */
namespace TorveNor.Design.Properties.Attributes
{
    public enum FileType
    {
        AllTypes,
        ImageType,
        AudioType
    }
}
