/*
 * Declares two small contracts, one holding a context provider node model and one exposing a
 * message list, plus enums for script loading scope and text merge export formats.
 */
using System.Web;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using ZalvoVia.Mvc.Host.Models.PropertyGrid;
using Welnotec.Components.Page;

namespace ZalvoVia.Mvc.Host.Models.Home
{
    public interface IDesignerContextEditor
    {
        ContextProviderNodeModel NodeModel { get; set; }
    }

    public interface IMessageListProvider
    {
        MessageList List { get; }
    }
    public enum ScriptLoadType
    {
        All,
        Specific,
        ForFlow,
        Mobile,
        None
    }

    public enum TextMergeExportTo
    {
        PDF,
        HTML,
        DOC
    }
}
