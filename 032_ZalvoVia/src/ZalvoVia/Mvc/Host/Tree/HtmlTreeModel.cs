/*
 * Declares a tree model in which a tree exposes a node array, and each node a label, image,
 * parent, child tree, selectability, WebForms Style objects and style keys; the async variant
 * signals completion through an Initialized event and an IsInitialized flag.
 */
using System;
using System.Web.UI.WebControls;

namespace ZalvoVia.Mvc.Host.Tree
{
    public interface IHtmlNodeModel
    {
        string Label { get; }
        string ImageURI { get; }
        IHtmlNodeModel ParentNode { get; set; }
        IHtmlTreeModel Children { get; }
        bool IsSelectable { get; }
        Style Style { get; }
        Style LeafStyle { get; }
        string StyleThemeKey { get; }
        string LeafStyleThemeKey { get; }
        string NodeIconStyleKey { get; }
    }

    public interface IHtmlTreeAsyncModel : IHtmlTreeModel
    {
        void Initialize();
        event EventHandler Initialized;
        bool IsInitialized { get; }
    }

    public interface IHtmlTreeModel
    {
        IHtmlNodeModel[] Nodes { get; }
    }
}
