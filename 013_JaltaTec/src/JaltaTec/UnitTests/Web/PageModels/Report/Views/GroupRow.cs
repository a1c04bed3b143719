/*
 * Holds one row of a group hierarchy: the single-argument constructor marks a root row with no
 * parent, while the two-argument one records the parent and clears the root flag.
 */
namespace JaltaTec.UnitTests.Web.PageModels.Report.Views
{
    public class GroupRow
    {
        public string ParentGroup { get; set; }
        public string Group { get; set; }
        public bool IsRoot { get; set; }

        public GroupRow(string group, string parentGroup)
        {
            ParentGroup = parentGroup;
            Group = group;
            IsRoot = false;
        }

        public GroupRow(string group)
        {
            Group = group;
            IsRoot = true;
        }
    }
}
