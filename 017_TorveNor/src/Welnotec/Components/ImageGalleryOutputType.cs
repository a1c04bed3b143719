namespace Welnotec.Components
{
    /// <summary>
    /// The form of the images an image gallery outputs.
    /// </summary>
    public enum ImageGalleryOutputType
    {
        FileReference,
        FileData,
        Document
    }
}
