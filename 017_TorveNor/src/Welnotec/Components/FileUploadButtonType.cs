namespace Welnotec.Components
{
    /// <summary>
    /// How a file upload control is shown.
    /// </summary>
    public enum FileUploadButtonType
    {
        Button,
        Link,
        Clip
    }
}
