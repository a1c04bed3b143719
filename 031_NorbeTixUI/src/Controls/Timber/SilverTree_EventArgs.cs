/*
 * Event argument types for SilverTree double-click and drag events. Each carries the tree, the
 * node involved and a shortcut to that node's data as ISilverNodeModel.
 */
using System;
using NorbeTix.UI.Tree;
using System.Windows;

namespace NorbeTix.UI.Controls.Timber
{
    public sealed class SilverTreeDoubleClickEventArgs: EventArgs
    {
        public SilverTreeDoubleClickEventArgs()
        {
            // Starts false; a handler may set it, and the value travels back with the args to the
            // code that raised the event.
            this.PreventDefaultBehaviour = false;
        }

        public SilverTree Tree
        {
            get;
            set;
        }

      
        public SilverNode Node {
            get;set;
        }

        public ISilverNodeModel NodeModel
        {
            get
            {
                // Null when there is no node, or when its NodeData does not implement
                // ISilverNodeModel.
                return this.Node == null ? (ISilverNodeModel)null : this.Node.NodeData as ISilverNodeModel;
            }
        }

        public bool PreventDefaultBehaviour
        {
            get;
            set;
        }
    }

    /// <summary>
    /// The setters are internal, so only this assembly can fill in the drag data.
    /// </summary>
    public sealed class SilverTreeDragEventArgs : EventArgs
    {
        public SilverTree Tree
        {
            get;
            internal set;
        }


        public SilverNode Node
        {
            get;
            internal set;
        }

        public ISilverNodeModel NodeModel
        {
            get
            {
                return this.Node == null ? (ISilverNodeModel)null : this.Node.NodeData as ISilverNodeModel;
            }
        }

        public Point StartLocation
        {
            get;
            internal set;
        }

        public Point CurrentLocation
        {
            get;
            internal set;
        }

        /// <summary>
        /// Treats StartLocation as a point in the tree's coordinates and maps it into the target's
        /// coordinates; Tree must be set first.
        /// </summary>
        public Point GetStartLocation(UIElement target)
        {
            return this.Tree.TransformToVisual(target).Transform(this.StartLocation);
        }

        public Point GetCurrentLocation(UIElement target)
        {
            return this.Tree.TransformToVisual(target).Transform(this.CurrentLocation);
        }
     
    }

}
