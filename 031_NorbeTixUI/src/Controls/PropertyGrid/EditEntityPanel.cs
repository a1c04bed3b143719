/*
 * Hosts a property editor, named editor in markup, inside a content control and points it at an
 * entity context. The context comes either from an ID, wrapped in a RemoteContextBuilder and then
 * an EditEntityPanelContextBuilder, or from a builder the caller supplies. The editor's completion
 * and dirty events are relayed as Closed and Changed. Apply submits the current context, and Close
 * ends the edit with false. Builders should be swapped through SetContextId or SetContextBuilder,
 * which detach the handlers before reattaching them.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media.Animation;
using NorbeTix.UI.Core;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions.Common;

namespace NorbeTix.UI.Controls.PropertyGrid
{
    public partial class EditEntityPanel : ContentControl
    {
        /// <summary>
        /// Defaults to Form. It has no change callback, so it is copied onto the editor only by the
        /// string constructor, SetContextId and SetContextBuilder; a later change waits until one
        /// of those runs.
        /// </summary>
        public static readonly DependencyProperty EditorTypeProperty =
            DependencyProperty.Register(
                "EditorType", typeof(PropertyEditorType), typeof(EditEntityPanel), new PropertyMetadata(PropertyEditorType.Form));

        public PropertyEditorType EditorType
        {
            get { return (PropertyEditorType)GetValue(EditorTypeProperty); }
            set { SetValue(EditorTypeProperty, value); }
        }
        public static readonly DependencyProperty ShowCloseButtonProperty =
                    DependencyProperty.Register(
                        "ShowCloseButton", typeof(bool), typeof(EditEntityPanel), new PropertyMetadata(true));

        public bool ShowCloseButton
        {
            get { return (bool)GetValue(ShowCloseButtonProperty); }
            set { SetValue(ShowCloseButtonProperty, value); }
        }
        public EditEntityPanel()
        {
            this.InitializeComponent();
        }

        public EditEntityPanel(string contextId)
            : this()
        {
            editor.EditorType = this.EditorType;

            // These are subscribed directly here, and any later SetContextId or SetContextBuilder
            // removes and re-adds them.
            editor.EditComplete += OnEditorEditComplete;
            editor.EditedContextGotDirty += OnEditorContextGotDirty;

            if (!string.IsNullOrEmpty(contextId))
                this.ContextID = contextId;

            // Focus is deferred to Loaded, when the editor is part of the visual tree.
            this.Loaded += (s, e) => editor.Focus();
        }

        public event EventHandler Closed;
        public event EventHandler Changed;

        public bool Confirmend
        {
            get;
            set;
        }

        public void Close()
        {
            editor.EndEdit(false);
        }

        public void SetContextId(string contextId)
        {
            editor.EditorType = this.EditorType;

            var contextBuilder = new EditEntityPanelContext.EditEntityPanelContextBuilder(new RemoteContextBuilder(contextId, false));
            ResetContextBuilder(contextBuilder);
        }

        public void SetContextBuilder(ContextBuilder contextBuilder)
        {
            editor.EditorType = this.EditorType;
            ResetContextBuilder(contextBuilder);
        }

        private void OnEditorEditComplete(object sender, EventArgs e)
        {
            // The handler detaches itself, so a second completion from the same editor raises
            // Closed only once; ResetContextBuilder attaches it again for the next builder.
            editor.EditComplete -= OnEditorEditComplete;
            // A null DialogResult counts as not confirmed.
            Confirmend = editor.DialogResult ?? false;
            if (Closed != null)
                Closed(this, EventArgs.Empty);
            // The builder is cleared only after Closed is raised, so the Closed handlers run while
            // the editor still holds it.
            editor.SetContextBuilder(null);
        }
        private void OnEditorContextGotDirty(object sender, EventArgs e)
        {
            if (Changed != null)
                Changed(this, EventArgs.Empty);
        }

        public string ContextID
        {
            get
            {
                // Reads null while the editor has no context.
                return editor.Context == null ? null : editor.Context.ContextID;
            }
            set
            {
                // Unlike SetContextId, this sets the builder straight on the editor without the
                // handler reset done by ResetContextBuilder.
                editor.SetContextBuilder(new EditEntityPanelContext.EditEntityPanelContextBuilder(new RemoteContextBuilder(value, false)));
            }
        }

        private void OnButtonApplyClick(object sender, RoutedEventArgs e)
        {
            if (editor.Context != null)
                editor.Context.Submit();
        }

        private void OnButtonCloseClick(object sender, RoutedEventArgs e)
        {
            editor.EndEdit(false);
        }

        /// <summary>
        /// Always unsubscribes and clears first, then subscribes again only for a non-null builder,
        /// so each handler stays registered at most once. Passing null leaves the editor empty and
        /// detached.
        /// </summary>
        private void ResetContextBuilder(ContextBuilder contextBuilder)
        {
            editor.EditComplete -= OnEditorEditComplete;
            editor.EditedContextGotDirty -= OnEditorContextGotDirty;
            editor.SetContextBuilder(null);

            if (contextBuilder != null)
            {
                editor.EditComplete += OnEditorEditComplete;
                editor.EditedContextGotDirty += OnEditorContextGotDirty;
                editor.SetContextBuilder(contextBuilder);
            }
        }
    }
}
