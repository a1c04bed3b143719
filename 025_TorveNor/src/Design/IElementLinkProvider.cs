/*
 * Reports where an element is used, as ElementUsageData records.
 */
namespace TorveNor.Design
{
    public interface IElementLinkProvider
    {
        ElementUsageData[] GetElementUsages();
    }
}
