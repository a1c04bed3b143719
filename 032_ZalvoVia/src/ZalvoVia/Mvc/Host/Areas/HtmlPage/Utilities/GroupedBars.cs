/*
 * Holds one bar entry: a group number, a stack name and an integer value.
 */
using System.Web;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Utilities
{
    public class GroupedBars
    {
        public string GroupNo { get; set; }
        public string StackName { get; set; }
        public int StackValue { get; set; }
    }
}
