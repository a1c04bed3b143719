/*
 * Hosts a nested ContextEditor, without a border or object editors, as the content of a
 * property-grid editor. Initialize sets the editor's top-level hiding and embedded mode before the
 * base initialization runs. ReadValue then builds a sub-context from the inherited context and
 * hands it to the nested editor.
 */
using System;
using System.Windows;
using System.Windows.Controls;


using TorveNor.Design.Properties;

using C1.Silverlight.RichTextBox;

namespace NorbeTix.UI.Controls.PropertyGrid
{
    public class PropertyGridEmbeddedEditor : EditorBase
    {
        private ContextEditor editor;

        public PropertyGridEmbeddedEditor()
        {
            editor = new ContextEditor();
            editor.HorizontalAlignment = HorizontalAlignment.Stretch;
            editor.VerticalAlignment = VerticalAlignment.Top;
            editor.RemoveBorder();
            editor.DisplayObjectEditors = false;
            this.HorizontalContentAlignment = HorizontalAlignment.Stretch;
            this.VerticalContentAlignment = VerticalAlignment.Top;

            this.Content = editor;
        }

        public override void Initialize(IContextProvider provider, PropertyNodeInformation context)
        {
            // A missing HideTopCategory value would come back as default(bool), so the first level
            // stays visible.
            editor.HideFirstLevel = provider.GetEditorConfigurationValue<Boolean>(context.NodePath, "HideTopCategory");
            editor.IsEmbedded = true;
            base.Initialize(provider, context);
        }

        public override void ReadValue()
        {
            // The sub-context is rebuilt on every ReadValue call from the inherited context's
            // provider and property path, with FailOnError turned off.
            SubContextBuilder scb = new SubContextBuilder(context.ContextProvider, context.PropertyPath, null){ FailOnError = false };
            editor.SetContextBuilder(scb);
        }
    }
}
