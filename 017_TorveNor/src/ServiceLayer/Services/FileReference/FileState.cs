/*
 * Three file states; Uploading is 0 and therefore the default value.
 */
namespace TorveNor.ServiceLayer.Services.FileReference
{
    public enum FileState
    {
        Uploading,
        Exists,
        Missing
    }
}
