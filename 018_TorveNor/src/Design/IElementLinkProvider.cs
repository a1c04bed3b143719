namespace TorveNor.Design
{
    /// <summary>
    /// Each usage names an element that uses the provider.
    /// </summary>
    public interface IElementLinkProvider
    {
        /// <summary>
        /// Returns the ElementId for each element that uses it
        /// </summary>
        /// <returns></returns>
        ElementUsageData[] GetElementUsages();
    }
}
