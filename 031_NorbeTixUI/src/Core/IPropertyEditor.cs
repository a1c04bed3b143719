/*
 * Property grid editor: initialized from a provider and node information, it reports validation
 * issues with a change event, a label placement, help text and height, and can request a context
 * popup whose closing it is told about.
 */
using System;
using NorbeTix.UI.Controls.PropertyGrid;
using TorveNor;
using TorveNor.Design.Properties;

namespace NorbeTix.UI.Core
{
    public interface IPropertyEditor : IEditor
    {
        PropertyEditorLabelPlacement LabelPlacement { get; }

        void Initialize(IContextProvider provider, PropertyNodeInformation information);

        ValidationIssue[] InvalidReasons { get; }
        event EventHandler InvalidReasonsChanged;

        string HelpMessage { get; set; }

        event ContextPopupHandler ContextPopup;
        void ContextPopupClosed(bool confirmed, IContextProvider context);

        void FocusWhenLoaded();

        double EditorHeight { get; set; }
    }
}
