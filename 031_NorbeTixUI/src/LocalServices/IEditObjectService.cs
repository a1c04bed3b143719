/*
 * Builds edit dialogs and panels for an object, from either a context id or a context builder,
 * with an editor type, a title and a default size.
 */
using NorbeTix.UI.Controls;
using NorbeTix.UI.Controls.PropertyGrid;
using NorbeTix.UI.Core;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.ServiceLayer.Actions.Common;
using System.Windows;

namespace NorbeTix.UI.LocalServices
{
    public interface IEditObjectService
    {
        SilverChildWindow GetEditObjectDialog(string contextId, PropertyEditorType editorType, string title, Size defaultSize);
        SilverChildWindow GetEditObjectDialog(ContextBuilder contextBuilder, PropertyEditorType editorType, string title, Size defaultSize);
        EditEntityPanel GetEditObjectPanel(string contextId);
    }
}
