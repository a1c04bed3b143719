/*
 * Hosts a data tree and a rich editor and lets the user drag a data field from the tree into the
 * text. A drag builds a floating label on LayoutRoot, moves it with the pointer and, on release,
 * inserts the field into the editor; dragThing carries that label between the three drag handlers.
 * The root data node is built from DataLoader, and that one object is given to the tree, the
 * editor and rootDataNode. Text changes in the editor are forwarded as RichTextChanged except
 * while the editor is parsing.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;
using C1.Silverlight.RichTextBox;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Controls.RichText.Internal;
using System.Windows.Browser;

namespace NorbeTix.UI.Controls.RichText
{
    public partial class MergeEditor : ContentControl, IDisposable
    {
        /// <summary>
        /// Floating label for the current drag; null when no drag is running, which makes the move
        /// and end handlers do nothing. Its DataContext holds the field and its Tag the node type,
        /// both read back by InsertField on drop.
        /// </summary>
        private TextBlock dragThing = null;
        /// <summary>
        /// Root node shared with tvwData and rich; null until a non-null DataLoader is set.
        /// </summary>
        private MergeEditorNodeModel rootDataNode = null;

        public MergeEditor()
        {
            this.InitializeComponent();
            // Starts with no data tree; the three references are kept in step here, in the
            // DataLoader setter and in Dispose.
            this.tvwData.RootModelNode = this.rich.DataModelRoot = this.rootDataNode = null;
            this.rich.rte.TextChanged += OnRichTextChanged;
        }

        public ToolbarDisplayMode ToolbarDisplayMode
        {
            get { return this.rich.ToolbarDisplayMode; }
            set { this.rich.ToolbarDisplayMode = value; }
        }

        #region DataTreeDragging

        private void OnDataTreeDragStart(object sender, SilverTreeDragEventArgs args)
        {
            MergeEditorNodeModel model = args.NodeModel as MergeEditorNodeModel;
            // Only field nodes can be dragged: nodes that are not merge nodes, and Category nodes,
            // start no drag.
            if (model == null || model.NodeType == MergeEditorNodeType.Category)
                return;

            // Clears any label left from an earlier drag so only one label sits on LayoutRoot.
            RemoveDragThing();

            TextBlock newDragThing = new TextBlock()
            {
                Text = model.Label,
                DataContext = model.DataField,
                Tag = model.NodeType
            };
            // The label spans two columns and two rows of LayoutRoot, the same grid the drag-move
            // position is measured against.
            Grid.SetColumnSpan(newDragThing, 2);
            Grid.SetRowSpan(newDragThing, 2);
            this.LayoutRoot.Children.Add(this.dragThing = newDragThing);

            newDragThing.RenderTransformOrigin = new Point(0.5, 0.5);

            // Focus moves to the editor when the drag starts, before the field is inserted on
            // drop.
            this.rich.Focus();
        }

        private void OnDataTreeDragMove(object sender, SilverTreeDragEventArgs args)
        {
            if (this.dragThing == null)
                return;

            // The position is taken relative to LayoutRoot, the label's parent, and a fresh
            // translation replaces the old one on each move.
            Point p = args.GetCurrentLocation(this.LayoutRoot);
            this.dragThing.RenderTransform = new TranslateTransform() { X = p.X, Y = p.Y };
        }

        private void OnDataTreeDragEnd(object sender, SilverTreeDragEventArgs args)
        {
            if (this.dragThing == null)
                return;

            // The field name comes back from DataContext, null if it is not a string, and the type
            // from Tag, both set at drag start.
            this.rich.InsertField(this.dragThing.DataContext as string, (MergeEditorNodeType)this.dragThing.Tag);
            
            this.RemoveDragThing();
        }

        private void RemoveDragThing()
        {
            if (this.dragThing != null)
            {
                // The Contains check lets this run even when the label is no longer in the grid.
                if (this.LayoutRoot.Children.Contains(this.dragThing))
                    this.LayoutRoot.Children.Remove(this.dragThing);

                this.dragThing = null;
            }
        }

        #endregion

        #region RichTextEvents

        public event EventHandler RichTextChanged;

        private void OnRichTextChanged(object sender, C1TextChangedEventArgs e)
        {
            // Changes made while the editor is parsing are not reported to listeners.
            if (this.rich.IsParsing)
                return;

            if (this.RichTextChanged != null)
            {
                // The sender passed on is the inner editor's sender, not this control.
                this.RichTextChanged(sender, EventArgs.Empty);
            }
        }

        #endregion

        public string Text
        {
            get { return this.rich.XmlText; }
            set { this.rich.XmlText = value; }
        }
        public string PlainText
        {
            get { return this.rich.PlainText; }
        }

        public bool AllowFormatting
        {
            get { return this.rich.AllowFormatting; }
            set { this.rich.AllowFormatting = value; }
        }

        public bool AllowWrapping
        {
            get { return this.rich.AllowWrapping; }
            set { this.rich.AllowWrapping = value; }
        }

        public string PortableText
        {
            get { return this.rich.GetPortableText(); }
        }

        public IMergeDataLoader DataLoader
        {
            get
            {
                return this.rootDataNode == null ? null : this.rootDataNode.DataLoader;
            }
            set
            {
                // A null loader clears the tree only when one exists. Any non-null loader builds a
                // new root, even when it is the same loader as before, and hands that one node to
                // the tree, the editor and rootDataNode.
                if (this.rootDataNode != null && value == null)
                {
                    this.tvwData.RootModelNode = this.rich.DataModelRoot = this.rootDataNode = null;
                }
                else if (value != null)
                {
                    this.tvwData.RootModelNode = this.rich.DataModelRoot = this.rootDataNode = new RootMergeEditorNodeModel(value);
                }
            }
        }

        public void SetTextMergeSession(string sessionId)
        {
            this.rich.TextMergeSessionId = sessionId;
        }

        public Action<string> OnFieldExtensionSelected
        {
            get { return this.rich.OnFieldExtensionSelected; }
            set
            {
                this.rich.OnFieldExtensionSelected = value;
            }
        }

        public FrameworkElement GetPreviewControl()
        {
            return this.rich.rte;
        }

        public void Dispose()
        {
            // Clearing DataLoader first detaches the root from the tree and the editor before the
            // tree is disposed.
            this.DataLoader = null;
            this.tvwData.Dispose();
        }
    }
}
