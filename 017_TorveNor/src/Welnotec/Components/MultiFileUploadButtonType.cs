namespace Welnotec.Components
{
    /// <summary>
    /// How a multi file upload control is shown.
    /// </summary>
    public enum MultiFileUploadButtonType
    {
        Button,
        Link,
        Clip
    }
}
