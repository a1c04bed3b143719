/*
 * Shows the nodes of a context provider model as wizard pages. Each node gets its own StackPanel
 * holding a PropertyGridTree, and only the page at index is visible. Initialize builds a
 * PropertyGridModel and subscribes to its tree events. OnModelInitialized then rebuilds every
 * page, and OnModelNodeAdded and OnModelNodeRemoved keep the pages in step with later changes. A
 * model handler that arrives off the UI thread re-sends itself through SilverDispatcher before it
 * touches Children. A host steps through the pages with MoveNext and MovePrevious, and uses
 * IsFirstClassification and IsLastClassification to decide which buttons to enable.
 */
extern alias wpf;

namespace NorbeTix.UI.Controls.PropertyGrid {
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Windows;
    using Thickness = wpf::System.Windows.Thickness;
    using System.Windows.Controls;
    using System.Windows.Media;
    using Contexts;
    using Core;
    using TorveNor.Design.Properties;
    using TorveNor.SL;
    using Model;
    using Tree;
    using Utilities;

    /// <summary>
    /// Provides a grid of rows and editors for the provided object's properties.
    /// </summary>
    public sealed class WizardPropertyGridView : StackPanel, IObjectEditor {
        private PropertyGridModel model = null;
        private ISilverContext editorSilverContext = null;
        private EditorInformation editorInformation = null;
        /// <summary>
        /// Position in Children of the one visible page; the move methods keep it in range, and
        /// OnModelNodeRemoved adjusts it when a page goes away.
        /// </summary>
        private int index = 0;

        ISilverContext IObjectEditor.SilverContext {
            get { return editorSilverContext; }
        }

        /// <summary>
        /// Null until Initialize has created the model.
        /// </summary>
        IContextProvider IObjectEditor.ContextProvider {
            get { return model != null ? model.ContextProvider : null; }
        }

        EditorInformation IObjectEditor.EditorInformation {
            get { return editorInformation; }
        }
        /// <summary>
        /// Handlers are accepted and dropped, so subscribers to Completed are never called by this
        /// editor.
        /// </summary>
        event Action<IObjectEditor> IObjectEditor.Completed {
            add { }
            remove { }
        }

        public WizardPropertyGridView() {
        }

        /// <summary>
        /// Each call builds a new model, and the sender checks in the handlers ignore events from a
        /// model made by an earlier call. Initialize on the model runs last, after all four
        /// handlers are attached.
        /// </summary>
        public void Initialize(ISilverContext context, IContextProvider provider, EditorInformation information) {
            editorSilverContext = context;
            editorInformation = information;

            model = new PropertyGridModel(provider);
            model.Model.Initialized += OnModelInitialized;
            model.Model.InitializeError += OnModelInitializeError;
            model.Model.NodeAdded += OnModelNodeAdded;
            model.Model.NodeRemoved += OnModelNodeRemoved;
            model.Model.Initialize();
        }

        /// <summary>
        /// Added nodes are ignored until the model reports IsInitialized, so nodes present at
        /// startup are built only by OnModelInitialized.
        /// </summary>
        private void OnModelNodeAdded(ISilverTreeModel sender, SilverTreeModelEventArgs args) {
            if (sender != model.Model || !model.Model.IsInitialized) {
                return;
            }
            // Off the UI thread, the same handler is re-sent with the same arguments, and on
            // re-entry the guards run again before the page is built.
            if (!SilverDispatcher.IsOnUIThread) {
                SilverDispatcher.Send(OnModelNodeAdded, sender, args);
            } else {
                // Added pages are tagged with their node so OnModelNodeRemoved can find them later,
                // and start collapsed like initial pages unless they are the only page.
                PropertyGridTree tree = new PropertyGridTree("AlternatePropertyGrid");
                tree.Initialize(args.Node);
                tree.Margin = new Thickness(8);
                StackPanel panel = new StackPanel();
                panel.Children.Add(tree);
                panel.Visibility = Children.Count == 0 ? Visibility.Visible : Visibility.Collapsed;
                panel.Tag = args.Node;
                Children.Add(panel);
            }
        }

        private void OnModelNodeRemoved(ISilverTreeModel sender, SilverTreeModelEventArgs args) {
            if (sender != model.Model || !model.Model.IsInitialized) {
                return;
            }
            if (!SilverDispatcher.IsOnUIThread) {
                SilverDispatcher.Send(OnModelNodeRemoved, sender, args);
            } else {
                // A page is found by reference comparison between its Tag and the removed node.
                var container = Children.OfType<StackPanel>().FirstOrDefault(ti => ti.Tag == args.Node);
                if (container != null) {
                    var tree = container.Children[0] as PropertyGridTree;
                    if (tree != null) tree.Dispose();
                    int removed = Children.IndexOf(container);
                    Children.Remove(container);
                    // If the removed page came before the visible one, index moves down to follow
                    // the visible page. If the visible page itself was removed, index is clamped
                    // and whatever page now sits there is shown. For example, with three pages and
                    // index 2, removing page 2 leaves two pages, index becomes 1 and page 1 is
                    // shown.
                    if (removed < index) {
                        index--;
                    } else if (removed == index) {
                        if (index >= Children.Count) index = Math.Max(0, Children.Count - 1);
                        if (Children.Count > 0) ((FrameworkElement)Children[index]).Visibility = Visibility.Visible;
                    }
                }
            }
        }

        private void OnModelInitializeError(object sender, SilverTreeAsyncModelErrorArgs e) {
            // Only events from an earlier model are ignored, so an error raised during
            // initialization always shows a popup.
            if (sender != model.Model) {
                return;
            }
            SilverErrorPopup.ShowExeption("Error creating context provider model.", e.Error);
        }

        private void OnModelInitialized(object sender, EventArgs args) {
            if (sender != model.Model || !model.Model.IsInitialized) {
                return;
            }
            if (!SilverDispatcher.IsOnUIThread) {
                SilverDispatcher.Send(OnModelInitialized, sender, args);
            }
            else {
                // Pages are rebuilt from scratch; a null Nodes collection gives no pages, and null
                // nodes are skipped.
                this.Children.Clear();
                foreach (ISilverNodeModel node in model.Model.Nodes ?? new ISilverNodeModel[]{}) {
                    if (node == null) { continue; }

                    PropertyGridTree tree = new PropertyGridTree("AlternatePropertyGrid");
                    tree.HideTopLevelGroup = false;
                    tree.IsEmbedded = false;
                    tree.Initialize(node);
                    tree.Margin = new Thickness(8);

                    var cont = new TextBlock();
                    cont.Text = node.Label;
                    cont.FontSize = 14;
                    cont.FontWeight = FontWeights.Bold;
                    cont.Foreground = new SolidColorBrush(NorbeTix.UI.Utilities.ColorUtilities.GetColorFromString("#33618F"));
                
                    var panel = new StackPanel();
                    panel.Children.Add(cont);
                    panel.Children.Add(tree);
                    // Every page starts collapsed, and only the first is shown once the loop ends.
                    panel.Visibility = Visibility.Collapsed;
                    panel.Tag = node;
                    Children.Add(panel);
                }
                if (Children.Count > 0) {
                    ((FrameworkElement)Children[0]).Visibility = Visibility.Visible;
                }
            }
        }

        public void MoveNext() {
            // Stops at the last page: with three pages and index 2, nothing changes.
            if (index < Children.Count - 1 && Children.Count > 0) {
                ((FrameworkElement)Children[index]).Visibility = Visibility.Collapsed;
                index++;
                ((FrameworkElement)Children[index]).Visibility = Visibility.Visible;
            }
        }
        public void MovePrevious() {
            if (index > 0 && Children.Count > 0) {
                ((FrameworkElement)Children[index]).Visibility = Visibility.Collapsed;
                index--;
                ((FrameworkElement)Children[index]).Visibility = Visibility.Visible;
            }
        }

        /// <summary>
        /// Also true when there are no pages, so an empty wizard counts as both first and last.
        /// </summary>
        public bool IsLastClassification() {
            if (index >= Children.Count - 1 || Children.Count <= 0) return true;
            else return false;
        }

        public bool IsFirstClassification() {
            if (index <= 0 || Children.Count <= 0) return true;
            else return false;
        }
    }
}
