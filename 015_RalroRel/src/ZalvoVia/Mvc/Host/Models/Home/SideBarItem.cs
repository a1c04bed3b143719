/*
 * Defines sidebar entries. The abstract base gives each item a generated DOM element id and a
 * display name. Subclasses add a node model for property editing, a toolbox with a fixed name, a
 * messages panel exposing a MessageList, and an explorer. MessageItem describes one message with
 * an icon key, text, optional details and a validation issue.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using ZalvoVia.Mvc.Host.Helpers;
using TorveNor;
using TorveNor.Utilities;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;

namespace ZalvoVia.Mvc.Host.Models.Home
{
    public abstract class SideBarItem
    {
        protected SideBarItem(string name)
        {
            // The id is generated once per instance and has a private setter, so it stays fixed
            // while Name can change.
            Id = ZalvoVia.Mvc.Host.Helpers.Helpers.GenerateDomElementId();
            Name = name;
        }
        public string Id { get; private set; }
        public string Name { get; set; }
    }

    public class PropertyEditorSideBar : SideBarItem, IDesignerContextEditor
    {
        public PropertyEditorSideBar(string name) : base(name)
        {
        }

        public ContextProviderNodeModel NodeModel { get; set; }
    }

    public class ToolboxSideBarItem : SideBarItem
    {

        public ToolboxSideBarItem()
            : base("TOOLBOX")
        {
        }

    }

    public class SidebarMessages : SideBarItem, IMessageListProvider
    {
        public SidebarMessages(string name)
            : base(name)
        {
        }

        public MessageList List { get; private set; }
    }

    public class MessageList
    {
        ObservableCollection<MessageItem> items;
        Dictionary<string, int> itemCounts;
        string notificationBusId = String.Empty;
        string notificationListenerId = String.Empty;
    }

    public class MessageItem
    {
        internal const string IconKey_Warning = "ValidationListWarningIcon";
        internal const string IconKey_ValidationIssue = "FlowDebuggerListExceptionIcon";

        string source = String.Empty;


        public string ImageKey { get; private set; }

        public string Message { get; private set; }

        public string Details { get; private set; }

        /// <summary>
        /// True only when Details has a non-whitespace character; null, empty or blank details
        /// count as none.
        /// </summary>
        public bool HasDetails
        {
            get { return !string.IsNullOrWhiteSpace(Details); }
        }

        public ValidationIssue Issue { get; private set; }
    }

    public class SidebarExplorer : SideBarItem
    {
        public SidebarExplorer(string name) : base(name)
        {
        }
    }
}
