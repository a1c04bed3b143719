/*
 * Groups four private strings describing one help entry; no member reads or exposes them.
 */
namespace TorveNor.Design.Properties
{
    /// <summary>
    /// Storage Class for HelpData
    /// </summary>
    public class HelpDataStorage
    {
        private string helpKey;
        private string helpData;
        private string url;
        private string linkName;
    }
}
