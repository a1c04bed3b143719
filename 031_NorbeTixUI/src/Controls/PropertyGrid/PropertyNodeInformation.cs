/*
 * Pairs a ContextPropertyNode with the string-array path that locates it. The constructor throws
 * ArgumentNullException for a null or empty path and for a null node, although PropertyNode can
 * later be set to any value.
 */
using System;
using TorveNor.Design.Properties;

namespace NorbeTix.UI.Controls.PropertyGrid
{
    public sealed class PropertyNodeInformation
    {
        string[] path;
        public string[] NodePath { get { return path; } private set { path = value; } }
        ContextPropertyNode node;
        public ContextPropertyNode PropertyNode { get { return node; } set { node = value; } }

        public PropertyNodeInformation( string[] path, ContextPropertyNode node )
        {
            if ( path == null || path.Length == 0 )
                throw new ArgumentNullException( "path" );
            if ( node == null )
                throw new ArgumentNullException( "node" );

            this.NodePath = path;
            this.PropertyNode = node;
        }
    }
}
