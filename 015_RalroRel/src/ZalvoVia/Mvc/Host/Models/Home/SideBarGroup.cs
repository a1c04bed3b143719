/*
 * Wraps the sidebar item array passed in, keeping that same array reference.
 */
namespace ZalvoVia.Mvc.Host.Models.Home
{
    public class SideBarGroup
    {
        public SideBarGroup(SideBarItem[] sideBarItems)
        {
            SideBarItems = sideBarItems;
        }
        public SideBarItem[] SideBarItems { get; set; }
    }
}
