/*
 * Enumerates file kinds: all types, image type and audio type.
 */
namespace TorveNor.Design.Properties.Attributes
{
    public enum FileType
    {
        AllTypes,
        ImageType,
        AudioType,
    }
}
