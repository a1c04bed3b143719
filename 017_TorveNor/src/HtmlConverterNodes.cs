using System.Collections.Generic;

namespace TorveNor
{
    public partial class HtmlConverter
    {
        #region HTML Tag Tree Nodes

        #region ParseNode Class and Sub-Classes Decl

        /// <summary>
        /// Base class for all the node classes used within the HTML tree.
        /// </summary>
        public class ParseNode
        {
            /// <summary>
            /// Points to the container tag node (normally an SPAN or P tag node). The exception to this would be a top-level TextNode that only contains text
            /// and is not contained within one of the allowed tag nodes.
            /// </summary>
            protected ContainerTagNode _parent = null;
            /// <summary>
            /// Null only for top-level nodes. GetTagTree sets it together with adding the node to
            /// the parent's ChildNodes; BuildText walks this link upward while BuildHtml walks
            /// ChildNodes downward, so the two must agree.
            /// </summary>
            public ContainerTagNode Parent 
            { 
                get { return _parent; } 
                set { _parent = value; } 
            }
        }

        /// <summary>
        /// A span or a P node within the HTML tree. The reason for this class is so that that this node can contain other children nodes - either SPAN/P or a text node.
        /// </summary>
        public class ContainerTagNode : ParseNode
        {
            /// <summary>
            /// Gets the list of child nodes.
            /// </summary>
            public List<ParseNode> ChildNodes { get { return _childNodes; } }
            /// <summary>
            /// Children in document order; BuildHtml writes them out in this order.
            /// </summary>
            protected List<ParseNode> _childNodes = new List<ParseNode>();

            // The next four members (OpenTagPos, OpenTagLen, CloseTagPos, 
            // CloseTagLen) are not used for anything but are here for 
            // internal reasons (so that I could debug the output of this 
            // parser).            
            protected int _openTagPos = -1;
            /// <summary>
            /// -1 until GetTagTree records the match index within the string given to the second
            /// pass.
            /// </summary>
            public int OpenTagPos 
            {
                get { return _openTagPos; } 
                set { _openTagPos = value; } 
            }

            protected int _openTagLen = -1;
            public int OpenTagLen
            { 
                get { return _openTagLen; } 
                set { _openTagLen = value; } 
            }

            /// <summary>
            /// Stays -1 when the input never closes the tag.
            /// </summary>
            protected int _closeTagPos = -1;
            public int CloseTagPos 
            {
                get { return _closeTagPos; }
                set { _closeTagPos = value; } 
            }

            protected int _closeTagLen = -1;
            public int CloseTagLen
            { 
                get { return _closeTagLen; }
                set { _closeTagLen = value; } 
            }
        }

        /// <summary>
        /// Node for the P tags.
        /// </summary>
        public class PTagNode : ContainerTagNode
        {
        }

        /// <summary>
        /// Node for the SPAN tags.
        /// </summary>
        public class SpanTagNode : ContainerTagNode
        {
            /// <summary>
            /// Contains any detected attributes and their values.
            /// </summary>
            private Dictionary<string, string> _attributes = new Dictionary<string, string>();
            /// <summary>
            /// Filled by GetTagTree from the lowercased tag, so keys and values are lowercase, with
            /// one value per property name.
            /// </summary>
            public Dictionary<string,string> Attributes { get { return _attributes; } }
        }

        /// <summary>
        /// Node for any text that falls within the SPAN/P tag or occurs at the document top-level.
        /// </summary>
        public class TextNode : ParseNode
        {
            /// <summary>
            /// Position within the input where the TextNode starts. Used for debugging only.
            /// </summary>
            private int _startPos = -1;
            /// <summary>
            /// Offset within the second-pass string, or -1 until set.
            /// </summary>
            public int StartPos 
            { 
                get { return _startPos; } 
                set { _startPos = value; } 
            }

            /// <summary>
            /// The actual text this node contains.
            /// </summary>
            private string _text = string.Empty;
            public string Text 
            { 
                get { return _text; } 
                // Null is stored as an empty string, so Text is never null.
                set { _text = (value != null) ? value : string.Empty; } 
            }
        }
        #endregion


        #endregion
    }
}
