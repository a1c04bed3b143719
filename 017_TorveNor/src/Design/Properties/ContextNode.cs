/*
 * Defines the serializable node types that describe a property tree: a root, categories, single
 * properties and list properties, all with a name and a sort index. The KnownType attributes let
 * the data contract serializer carry derived nodes wherever a ContextNode is declared. The public
 * parameterless constructors serve deserialization and fill in defaults. The internal constructors
 * build nodes from names, generators and editor details, and they require a non-empty name.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Design.Properties.Internal;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Properties
{
    [DataContract]
    [KnownType(typeof(ContextCategoryNode))]
    [KnownType(typeof(ContextPropertyNode))]
    [KnownType(typeof(ContextListPropertyNode))]
    [KnownType(typeof(ContextRootNode))]
    public abstract class ContextNode : IComparable
    {
        [DataMember]
        public String Name {get;set;}

        [DataMember]
        public int Index {get;set;}

        public ContextNode()
        {
            Name = String.Empty;
        }

        internal ContextNode(String name, int index)
        {
            // Unlike the public constructor, which leaves Name empty, this path rejects a null or
            // empty name.
            if (String.IsNullOrEmpty(name)) throw new ArgumentNullException("name");
            Name = name;
            Index = index;
        }
        
        /// <summary>
        /// Nodes are ordered by Index first and by Name only when the indexes are equal. For
        /// example, (1, "B") sorts before (2, "A"), and with equal index 1, "A" sorts before "B". A
        /// null name compares as empty, and any object that is not a node compares as equal.
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is ContextNode)
            {
                ContextNode node = (ContextNode)obj;
                if (Index != node.Index)
                    return Index.CompareTo(node.Index);
                else
                    return (Name ?? "").CompareTo(node.Name ?? "");
            }
            else
            {
                return 0;
            }
        }
    }

    [DataContract]
    public sealed class ContextCategoryNode : ContextNode
    {
        public const String NO_CATEGORY = "[nocategory]";

        [DataMember]
        public bool InitiallyCollapsed { get; set; }

        [DataMember]
        public bool UsePopupEditor { get; set; }

        public ContextCategoryNode()
        {
            UsePopupEditor = false;
            InitiallyCollapsed = false;
        }

        /// <summary>
        /// A null category passes an empty label to the base constructor, so it throws
        /// ArgumentNullException, and so does a category whose Label is empty.
        /// </summary>
        internal ContextCategoryNode(ICategoryGenerator category)
            : base(category == null ? string.Empty : category.Label, category == null ? -1 : category.SortKey)
        {
            // Only generators that implement ICategoryGeneratorEx can turn on the popup and
            // collapsed flags; for any other generator both stay false.
            if (category is ICategoryGeneratorEx)
            {
                ICategoryGeneratorEx extended_category = (ICategoryGeneratorEx)category;
                UsePopupEditor = extended_category.IsPopupEditor;
                InitiallyCollapsed = extended_category.IsInitiallyCollapsed;
            }
            else
            {
                UsePopupEditor = false;
                InitiallyCollapsed = false;
            }
        }
    }

    [DataContract]
    public sealed class ContextRootNode : ContextNode{
        [DataMember]
        public bool CanCancel { get; set; }

        public ContextRootNode()
            : this(false)
        {
        }
        /// <summary>
        /// Every root has the fixed name "[ROOT]" and index 0; the public constructor gives
        /// CanCancel false.
        /// </summary>
        internal ContextRootNode(bool canCancel)
            : base("[ROOT]",0)
        {
            CanCancel = canCancel;
        }
    }
    
    [DataContract]
    [KnownType(typeof(ContextListPropertyNode))]
    public class ContextPropertyNode : ContextNode
    {
        [DataMember]
        public String EditorClassName {get;set;}
        [DataMember]
        public String MvcEditorName { get; set; }
        [DataMember]
        public String DisplayLabel { get; set; }
        [DataMember]
        public ContextPropertyNodeLabelPosition DisplayLabelPosition { get; set; }
        [DataMember]
        public ToolboxHelpDisplayData HelpData { get; set; }
        [DataMember]
        public String HelpKey { get; set; }
        /// <summary>
        /// Height starts at -1 when nothing sets it.
        /// </summary>
        private double height = -1;
        [DataMember]
        public double Height
        {
            get
            {
                return this.height;
            }
            set
            {
                this.height = value;
            }
        }

        [DataMember] 
        public bool SetFocus { get; set; }

        [DataMember]
        public bool SupportsMultiEdit { get; set; }

        public ContextPropertyNode()
        	: base()
        {
            // The node starts with the class name of the registry's editor for object, so it has
            // an editor name before any data member is applied.
            EditorClassName = DefaultEditorRegistry.GetEditorForType(typeof(object)).ClassName;
        }

        internal ContextPropertyNode(String name, int index, String editorClassName, String displayLabel) : base(name, index)
        {
            // Internal construction requires an editor name, while a null display label becomes an
            // empty string.
            if (String.IsNullOrEmpty(editorClassName))
                throw new ArgumentNullException("editorClassName");
            EditorClassName = editorClassName;
            DisplayLabel = displayLabel ?? string.Empty;
            HelpData = null;
            DisplayLabelPosition = ContextPropertyNodeLabelPosition.Unspecified;
        }

        internal ContextPropertyNode(String name, int index, String editorClassName, String displayLabel, String mvcViewName) : this(name, index, editorClassName, displayLabel)
        {
            MvcEditorName = mvcViewName;
        }
    }

    [DataContract]
    public sealed class ContextListPropertyNode : ContextPropertyNode
    {
        /// <summary>
        /// Count is taken from ItemLabels alone and is 0 when the labels are null; ItemIDs plays no
        /// part.
        /// </summary>
        public int Count {
            get {
                if(ItemLabels != null)
                {
                    return ItemLabels.Length;
                }
                else
                {
                    return 0;
                }
            }
        }

        [DataMember]
        public string[] ItemLabels { get; set; }
        [DataMember]
        public string[] ItemIDs { get; set; }
        /// <summary>
        /// The defaults give an empty name, index -1 and an empty label array, so Count starts at
        /// 0.
        /// </summary>
        public ContextListPropertyNode()
        	: base()
        {
            Name = string.Empty;
            Index = -1;
            DisplayLabel = string.Empty;
            ItemLabels = new string[0];
            EditorClassName = DefaultEditorRegistry.GetEditorForType(typeof(object))
                                       .ClassName;
        
        }

        internal ContextListPropertyNode(String name, int index, String editorClassName, String displayLabel, String[] itemLabels)
            : base(name, index, editorClassName, displayLabel)
        {
            // Null item labels become an empty array, so Count is 0 and not an error.
            ItemLabels = itemLabels ?? new String[0];
        }

        internal ContextListPropertyNode(String name, int index, String editorClassName, String displayLabel, String[] itemLabels, String mvcViewName) : this(name,index,editorClassName,displayLabel,itemLabels)
        {
            MvcEditorName = mvcViewName;
        }
    }
}
