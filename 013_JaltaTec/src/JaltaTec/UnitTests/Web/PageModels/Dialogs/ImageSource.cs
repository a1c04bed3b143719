/*
 * Names where an image comes from: library, file or URL.
 */
namespace JaltaTec.UnitTests.Web.PageModels.Dialogs
{
    public enum ImageSource { Library, File, URL }
}
