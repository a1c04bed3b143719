/*
 * Declares a tree view model in which a tree is an array of nodes, and each node has a label,
 * image, parent, child tree and style keys. An async variant adds an Initialize call that reports
 * completion or failure through events, and optional node interfaces add expanded, selected,
 * template-children and view-setting members.
 */
using System;

namespace ZalvoVia.Mvc.Host.Models.Tree
{
    public interface IHtmlNodeModel
    {
        string Label { get; }
        string ImageURI { get; }
        IHtmlNodeModel ParentNode { get; set; }
        IHtmlTreeModel Children { get; }
        bool IsSelectable { get; }
        string StyleThemeKey { get; }
        string LeafStyleThemeKey { get; }
        string NodeIconStyleKey { get; }
    }

    public interface IHtmlTreeAsyncModel : IHtmlTreeModel
    {
        void Initialize();
        event EventHandler Initialized;
        event EventHandler<HtmlTreeAsyncModelErrorArgs> InitializeError;
        bool IsInitialized { get; }
    }

    public interface IHtmlTreeModel
    {
        IHtmlNodeModel[] Nodes { get; }
    }

    public interface ISilverNodeExpandedModel : IHtmlNodeModel
    {
        bool IsExpanded { get; }
    }

    public interface ISilverNodeModelWithProcessOfTemplate
    {
        string[] TemplateChildren { get; }
    }

    public interface ISilverNodeSelectedModel : IHtmlNodeModel
    {
        bool IsSelected { get; }
    }

    public interface ISilverUINodeModel
    {
        void SetView();
    }
}
