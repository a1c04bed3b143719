/*
 * Sidebar model types. A group wraps an array of items, and each item gets a generated DOM id and
 * a display name at construction. Items that implement IDesignerContextEditor carry the node model
 * that AbstractDesignersModel assigns. The message list types hold data for a messages pane.
 */
using System.CodeDom;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;

namespace ZalvoVia.Mvc.Host.Models.Home
{
    public class SideBarGroup
    {
        /// <summary>
        /// Stores the array as given, and item order matters: the base designer getter picks the
        /// first context editor in it.
        /// </summary>
        public SideBarGroup(SideBarItem[] sideBarItems)
        {
            SideBarItems = sideBarItems;
        }
        public SideBarItem[] SideBarItems { get; set; }
    }

    public interface IDesignerContextEditor
    {
        ContextProviderNodeModel NodeModel { get; set; }
    }

    public abstract class SideBarItem
    {
        protected SideBarItem(string name)
        {
            // Each instance generates its own id, so two items with the same name still get
            // distinct DOM ids.
            Id = Helpers.Helpers.GenerateDomElementId();
            Name = name;
        }

        public string Id { get; private set; }
        public string Name { get; set; }
    }

    public class PropertyEditorSideBar: SideBarItem, IDesignerContextEditor
    {
        public PropertyEditorSideBar(string name):base(name)
        {
        }

        public ContextProviderNodeModel NodeModel { get; set; }
    }

    public class ToolboxSideBarItem: SideBarItem
    {
        public ToolboxSideBarItem() : base("TOOLBOX")
        {
        }
    }

    public class SidebarMessages : SideBarItem, IMessageListProvider
    {
        public SidebarMessages(string name) : base(name)
        {
        }

        public MessageList List { get; private set; }
    }

    public class MessageList
    {
        private System.Collections.ObjectModel.ObservableCollection<MessageItem> items;
        private System.Collections.Generic.Dictionary<string, int> itemCounts;

        string notificationBusId = string.Empty;
        string notificationListenerId = string.Empty;

        public MessageList()
        {
        }
    }

    public class MessageItem
    {
        internal const string IconKey_Warning = "ValidationListWarningIcon";

        internal const string IconKey_ValidationIssue = "FlowDebuggerListExceptionIcon";

        public string ImageKey { get; private set; }
        public string Message { get; private set; }

        public string Details { get; private set; }

        /// <summary>
        /// True only when Details contains a non-whitespace character, so null, empty or blank text
        /// counts as no details.
        /// </summary>
        public bool HasDetails => !string.IsNullOrWhiteSpace(Details);

        public TorveNor.ValidationIssue Issue { get; private set; }

        string source = string.Empty;

        public MessageItem()
        {
        }
    }

    public class SidebarExplorer : SideBarItem
    {
        public SidebarExplorer(string name) : base(name)
        {
        }
    }
}
