/*
 * Builds a pop-up layer that hosts a form-style context editor for editing one merge field, with a
 * hidden "No data to edit" label as its fallback. SetEditingContext hands the editor a remote
 * context builder for the given id, and one of the Show overloads then positions the layer next to
 * an element. If the editor reports an empty context, the editor is hidden and the label is shown.
 * When editing completes, the layer detaches from the editor, drops its reference to it and closes
 * itself.
 */
namespace NorbeTix.UI.Controls.RichText.Internal
{
    using System.Windows;
    using System.Windows.Controls;

    using NorbeTix.UI.Controls.Layers;
    using NorbeTix.UI.Controls.PropertyGrid;
    using NorbeTix.UI.Core;
    using NorbeTix.UI.Themes;

    using TorveNor.SL;

    internal class MergeFieldExtensionEditorLayer : SilverLayer
    {
        /// <summary>
        /// Starts collapsed and is made visible only from EmptyContextCreated.
        /// </summary>
        private Label noDataLabel = null;
        /// <summary>
        /// Set to null by EditComplete, so after an edit finishes this field no longer refers to
        /// the editor.
        /// </summary>
        private ContextEditor editor = null;

        public MergeFieldExtensionEditorLayer()
        {
            editor = new ContextEditor
                         {
                             HorizontalAlignment = HorizontalAlignment.Left,
                             VerticalAlignment = VerticalAlignment.Top,
                             Width = 300,
                             Height = 300,
                             EditorType = TorveNor.ServiceLayer.Actions.Common.PropertyEditorType.Form
                         };

            noDataLabel = new Label
                              {
                                  VerticalAlignment = VerticalAlignment.Center,
                                  HorizontalAlignment = HorizontalAlignment.Center,
                                  Content = "No data to edit",
                                  Visibility = Visibility.Collapsed,
                                  Width = 200,
                                  Height = 150
                              };

            StackPanel panel = new StackPanel();
            panel.Children.Add(editor);
            panel.Children.Add(noDataLabel);

            // The panel is wrapped in a ContentControl so that the theme style key below can be
            // applied to a single root that becomes the layer's Content.
            ContentControl cc = new ContentControl();
            cc.Content = panel;

            // Removing the handlers before adding them keeps each one subscribed at most once.
            editor.EditComplete -= this.EditComplete;
            editor.EmptyContextCreated -= this.EmptyContextCreated;
            editor.EditComplete += this.EditComplete;
            editor.EmptyContextCreated += this.EmptyContextCreated;

            ThemeManager.SetStyleKey(cc, "MergeEditorDropDown");
            Content = cc;

            ShowOverlay = false;
            AutoClose = true;
        }

        /// <summary>
        /// Reacts to the editor finding no data. It unhooks itself from the sender, so it runs at
        /// most once per subscription. The visibility swap is passed to SilverDispatcher.SafeSend
        /// as a delegate rather than being done inline.
        /// </summary>
        private void EmptyContextCreated(object sender, ContextCreatedEventArgs args)
        {
            if (sender is ContextEditor)
            {
                ContextEditor ed = (ContextEditor)sender;
                ed.EmptyContextCreated -= this.EmptyContextCreated;
                SilverDispatcher.SafeSend(
                () =>
                    {
                        editor.Visibility = Visibility.Collapsed;
                        noDataLabel.Visibility = Visibility.Visible;
                    });
            }
        }

        /// <summary>
        /// Must be called with a non-null id. A null id throws before the editor is touched. The
        /// false argument is passed to RemoteContextBuilder unchanged.
        /// </summary>
        public void SetEditingContext(string contextId)
        {
            if (contextId == null)
            {
                throw new System.ArgumentNullException("contextId");
            }

            editor.SetContextBuilder(new RemoteContextBuilder(contextId, false));
        }
        
        /// <summary>
        /// The handler is unhooked only when the sender really is a ContextEditor. The field is
        /// cleared and the layer is closed in every case.
        /// </summary>
        private void EditComplete(object sender, System.EventArgs eventArgs)
        {
            if (sender is ContextEditor)
            {
                ContextEditor ed = (ContextEditor)sender;
                ed.EditComplete -= this.EditComplete;
            }
            editor = null;
            Close();
        }

        /// <summary>
        /// Anchors the layer to the whole of the given element and shows it without checking
        /// whether it fits on screen.
        /// </summary>
        internal void Show(FrameworkElement stickTo)
        {
            LayoutStrategy = new AttachedLayoutStrategy(new GlobalRectangle(stickTo), 0, double.NaN, double.NaN, 0, false, false);

            Content.VerticalAlignment = VerticalAlignment.Top;
            Content.HorizontalAlignment = HorizontalAlignment.Left;

            Show();
        }

        internal void Show(FrameworkElement stickTo, Rect rect)
        {
            LayoutStrategy = new AttachedLayoutStrategy(new GlobalRectangle(stickTo, rect), 0, double.NaN, double.NaN, 0, false, false);

            Content.VerticalAlignment = VerticalAlignment.Top;
            Content.HorizontalAlignment = HorizontalAlignment.Left;

            // The root visual's render size is the available area, and the content is measured
            // against it so that DesiredSize is valid before the trial arrangement.
            Rect g = new Rect(new Point(0.0, 0.0), Application.Current.RootVisual.RenderSize);
            this.Content.Measure(new Size(g.Width, g.Height));
            Rect clup = this.LayoutStrategy.ArrangeContent(this.Content, this.Content.DesiredSize);

            // Flips the pop-up above the anchor when it would run off the bottom. For example,
            // with a root height of 600, a content height of 300 and an arranged top of 400, the
            // bottom is 700. Since 400 - 300 = 100 > 0, the second offset becomes -300. If there
            // is not enough room above, the offset is NaN instead.
            if (clup.Bottom > g.Height)
            {
                double top = (clup.Top - Content.DesiredSize.Height) > 0 ? -Content.DesiredSize.Height : double.NaN;
                LayoutStrategy = new AttachedLayoutStrategy(new GlobalRectangle(stickTo, rect), 0, top, double.NaN, double.NaN, false, false);

                Content.VerticalAlignment = VerticalAlignment.Top;
            }

            Show();
        }
    }
}
