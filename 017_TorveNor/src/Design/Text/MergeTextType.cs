/*
 * Merge output formats: plain text, HTML, PDF or DOC.
 */
namespace TorveNor.Design.Text
{
    public enum MergeTextType
    {
        Plain,
        HTML,
        PDF,
        DOC
    }
}
