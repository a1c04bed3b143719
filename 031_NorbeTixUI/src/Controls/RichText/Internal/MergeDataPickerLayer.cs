/*
 * A pop-up layer that holds a 300×300 tree of merge-data nodes. Picking a node that is not a
 * category raises DataFieldSelected with the node's data field and type, then closes the layer.
 * SetDataModel supplies the root node. Each Show clears the selection so that picking the same
 * node again still fires, and attaches the layer to the given element, or to a rectangle within
 * it. The rectangle overload also measures the content and moves it above the anchor when it would
 * run past the bottom of the screen.
 */
using System;
using NorbeTix.UI.Controls.Layers;
using NorbeTix.UI.Controls.Timber;
using NorbeTix.UI.Themes;
using System.Windows;

namespace NorbeTix.UI.Controls.RichText.Internal
{
    internal class MergeDataPickerLayer: SilverLayer
    {
        private SilverTree tree = null;
        /// <summary>
        /// Backing delegate for the DataFieldSelected event, combined and removed through its add
        /// and remove accessors.
        /// </summary>
        private Action<String, MergeEditorNodeType> app;

        public MergeDataPickerLayer()
        {
            this.Content = new System.Windows.Controls.ContentControl() 
            { 
                Content = tree = new SilverTree()
                {
                    HorizontalAlignment = HorizontalAlignment.Left,
                    VerticalAlignment = VerticalAlignment.Top,
                    Width = 300,
                    Height = 300
                } 
            };

            ThemeManager.SetStyleKey( Content, "MergeEditorDropDown" );

            tree.SelectedNodeChanged += new SilverTreeNodeEventHandler( OnSelectedNodeChanged );

            this.ShowOverlay = false;
            this.AutoClose = true;
        }

        private void OnSelectedNodeChanged( Object sender, SilverTreeNodeEventArgs args)
        {
            // Ignores changes while the layer is hidden, which covers the reset to null in Show.
            // It also ignores nodes of other model types and category nodes, which only group
            // fields.
            if ( !this.IsShown || args.NodeModel == null || !( args.NodeModel is MergeEditorNodeModel ) || ( (MergeEditorNodeModel)args.NodeModel ).NodeType == MergeEditorNodeType.Category )
                return;

            if ( app != null )
                app( ( (MergeEditorNodeModel)args.NodeModel ).DataField, ( (MergeEditorNodeModel)args.NodeModel ).NodeType );

            this.Close();
        }

        internal event Action<String, MergeEditorNodeType> DataFieldSelected
        {
            add { app += value; }
            remove { app -= value; }
        }

        internal void SetDataModel( MergeEditorNodeModel model )
        {
            tree.RootModelNode = model;
        }

        internal void Show( System.Windows.FrameworkElement stickTo )
        {
            // Clearing the selection first makes the next pick a real change, even when it is the
            // node chosen last time.
            tree.SelectedNode = null;
            this.LayoutStrategy = new AttachedLayoutStrategy( new GlobalRectangle( stickTo ), 0, Double.NaN, Double.NaN, 0, false, false ) ;
            
            this.Content.VerticalAlignment = VerticalAlignment.Top;       this.Content.HorizontalAlignment = HorizontalAlignment.Left;

            this.Show();
        }

        internal void Show( System.Windows.FrameworkElement stickTo, System.Windows.Rect rect )
        {
            tree.SelectedNode = null;

            this.LayoutStrategy = new AttachedLayoutStrategy( new GlobalRectangle( stickTo, rect ), 0, Double.NaN, Double.NaN, 0, false, false ) ;

            this.Content.VerticalAlignment = VerticalAlignment.Top;       this.Content.HorizontalAlignment = HorizontalAlignment.Left;

            // The screen is the root visual's size at the origin. The content is measured against
            // it so its height is known before the layer is placed.
            Rect screen = new Rect( new Point( 0, 0 ),  Application.Current.RootVisual.RenderSize );
            Content.Measure( new Size( screen.Width, screen.Height ) );
            Rect layout = LayoutStrategy.ArrangeContent( Content, Content.DesiredSize );
            if (layout.Bottom > screen.Height)
            {
                // use top placement
                Double top = layout.Top - Content.DesiredSize.Height > 0 ? -Content.DesiredSize.Height : Double.NaN;
                LayoutStrategy = new AttachedLayoutStrategy(new GlobalRectangle(stickTo, rect), 
                                                            0, top, Double.NaN, Double.NaN, false, false);
                Content.VerticalAlignment = VerticalAlignment.Top;
            }
            this.Show();
        }
    }
}
