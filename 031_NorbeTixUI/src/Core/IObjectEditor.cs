/*
 * Object editors: initialized with a context, context provider and editor information, exposed
 * back as properties, with a Completed event; the custom UI variant also runs its own UI against a
 * context.
 */
using System;
using NorbeTix.UI.Contexts;
using TorveNor.Design.Properties;

namespace NorbeTix.UI.Core
{
    public interface IObjectEditor : IEditor
    {
        ISilverContext SilverContext { get; }
        IContextProvider ContextProvider { get; }
        EditorInformation EditorInformation { get; }

        void Initialize(ISilverContext context, IContextProvider provider, EditorInformation information);

        event Action<IObjectEditor> Completed;
    }

    public interface IObjectEditorCustomUI : IObjectEditor, IEditor
    {
        void Execute(ISilverContext context);
    }
}
