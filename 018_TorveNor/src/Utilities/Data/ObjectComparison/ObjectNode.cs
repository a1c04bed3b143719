/*
 * Builds and prints a tree that records how two object graphs differ. Each ObjectNode holds one
 * value from one side, its parent, its children, and a PairedNode that links it to the matching
 * node on the other side. Setting Difference on a node also marks every unmarked ancestor as
 * ChildrenDifferent, so a change deep in the tree shows up on the whole path to the root.
 * OutputResults and OutputCombinedResults walk the tree from the node they are called on. They
 * sort children by property name and skip any subtree whose Difference is None.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using TorveNor.Security;

namespace TorveNor.Utilities.Data.ObjectComparison
{
	/// <summary>
	/// Marker attribute with no members; only its presence on a member can carry meaning.
	/// </summary>
	public class SkipInComparisonAttribute : Attribute
	{

		
	}
	/// <summary>
	/// Marker attribute with no members, like the one above.
	/// </summary>
	public class SecondaryComparisonAttribute : Attribute
	{

		
	}


    /// <summary>
    /// Summary description for ObjectNode.
    /// </summary>
    public class ObjectNode : IComparable
    {
        /// <summary>
        /// Taken as given by the constructor and exposed through RootObject; no other code here
        /// reads it.
        /// </summary>
        object rootObject;
        /// <summary>
        /// The raw value for this node, returned by GetValueData and formatted by GetValue.
        /// </summary>
        object myValue;
        DataMemberAccessor accessor;
        ObjectNode parent;
        readonly string _name;
        /// <summary>
        /// Starts at None; the output methods print nothing for a node that is still None, and skip
        /// its children too.
        /// </summary>
        ValueDifferences difference = ValueDifferences.None;
        string _prefix;
        int _index;
        /// <summary>
        /// A new Guid is made for each instance, so two nodes with the same path and value still
        /// have different Ids.
        /// </summary>
        Guid id = Guid.NewGuid();
        /// <summary>
        /// The node on the other side of the comparison. The output methods read its value for
        /// ValueDifferent nodes, and read its ValueMissing children in the combined output.
        /// </summary>
        ObjectNode _pairedNode;
        List<ObjectNode> children = new List<ObjectNode>();

        public ObjectNode(object root, object myValue, DataMemberAccessor accessor, ObjectNode parent, string name)
        {
            this.myValue = myValue;
            this.rootObject = root;
            this.accessor = accessor;
            this.parent = parent;
            this._name = name;
        }
        public string PropertyName
        {
            get
            {
                return this._name;
            }
        }

        public object RootObject
        {
            get
            {
                return this.rootObject;
            }

        }

        public string Prefix
        {
            get
            {
                return this._prefix;
            }
            set
            {
                this._prefix = value;
            }
        }

        /// <summary>
        /// An array of objects that represents the full properties path
        /// to this value.
        /// </summary>
        public string[] FullPath
        {
            get
            {
                var result = new List<string>();



                // Walks up through the parents and collects the names from this node to the root.
                // For example, Qty under Lines under Order gives Qty, Lines, Order before the
                // reverse.
                ObjectNode current = this;
                while (current != null)
                {
                    result.Add(current.PropertyName);

                    current = current.Parent;
                }


                // Reversing puts the root first: Order, Lines, Qty.
                result.Reverse();

                return result.ToArray();
            }
        }


        /// <summary>
        /// Gets a concise descriptor of what the value is in a very simple form
        /// to be used in a UI.
        /// </summary>
        /// <returns></returns>
        public string GetValue()
        {
            // The checks run in order, so a descriptor wins over the array and value-type rules.
            // Any other reference type falls through to the name of the type that GetInnerType
            // returns.
            object o = GetValueData();
            if (o == null)
                return "";
            else if (o is IObjectComparisonDescriptor)
            {
                return (o as IObjectComparisonDescriptor).Descriptor;
            }
            else if (o.GetType().IsArray)
            {
                return "Array";

            }
            else if (o.GetType().IsValueType || o.GetType().IsPrimitive || o is string)
            {
                // Strings that are empty or only whitespace give "", the same as null.
                if (o is string && string.IsNullOrWhiteSpace(o.ToString()))
                    return "";
                else return o.ToString();

            }
            return o.GetType().GetInnerType().Name;

        }
        public virtual object GetValueData()
        {
            return myValue;
        }

        public DataMemberAccessor Accessor => accessor;
        public ObjectNode Parent => parent;
        public List<ObjectNode> Children => children;

        public ValueDifferences Difference
        {
            get
            {
                return difference;
            }
            set
            {
                // After storing the value, the setter walks to the root. Setting a None parent to
                // ChildrenDifferent runs that parent's own setter, which also walks up. Ancestors
                // that already hold ValueDifferent or ValueMissing keep their value.
                difference = value;
                // Propogate up any diff to my parents if they are not already different
                ObjectNode parentNode = this.Parent;
                while (parentNode != null)
                {
                    if (parentNode.Difference == ValueDifferences.None)
                        parentNode.Difference = ValueDifferences.ChildrenDifferent;
                    parentNode = parentNode.Parent;
                }
            }
        }



        public int Index
        {
            get
            {
                return _index;
            }
            set
            {
                _index = value;
            }
        }

        public Guid Id
        {
            get
            {
                return id;
            }
        }

        public ObjectNode PairedNode
        {
            get
            {
                return _pairedNode;
            }
            set
            {
                _pairedNode = value;
            }
        }
        /// <summary>
        /// Will do an interactive outputing of field and property values.
        /// </summary>
        public string OutputCombinedResults(string sideAName, string sideBName)
        {
            // The header names the two sides. In the body, nodes from this tree are reported as
            // source and ValueMissing nodes from the paired tree as target.
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("source = " + sideAName);
            sb.AppendLine("target = " + sideBName);
            sb.AppendLine();
            sb.AppendLine();
            List<ObjectNode> alreadyOutput = new List<ObjectNode>();


            DoCombinedOutput(this, alreadyOutput, 0, sb, sideAName, sideBName, false);
            return sb.ToString();
        }

        private void DoCombinedOutput(ObjectNode node, List<ObjectNode> alreadyOutput, int nesting, StringBuilder sb, string sideAName, string sideBName, bool isSideB)
        {
            // Indents two spaces per level, so nesting 3 gives six spaces. The 16-character marker
            // added below goes in front of the indent, which keeps the markers in one column.
            string nestingString = "";
            while (nestingString.Length < nesting * 2)
            {
                nestingString += " ";
            }
            if (node.Difference == ValueDifferences.ValueDifferent)
            {
                nestingString = "[---- diff ----]" + nestingString;
            }
            else if (node.Difference == ValueDifferences.ValueMissing)
            {
                if (isSideB)
                {
                    nestingString = "[only in target]" + nestingString;
                }
                else
                {
                    nestingString = "[only in source]" + nestingString;
                }
            }
            else if (node.Difference == ValueDifferences.ChildrenDifferent)
            {
                nestingString = "[--------------]" + nestingString;
            }
            // Nodes with no difference print nothing, and their children are never visited.
            if (node.Difference == ValueDifferences.None)
                return;

            string nodeOut = node.PropertyName;
            // Index 0 prints as the bare property name; any other index is shown as Name[n].
            if (node.Index != 0)
                nodeOut += "[" + node.Index + "]";

            if (node.Difference == ValueDifferences.ValueDifferent)
            {
                // PairedNode is dereferenced here, so a ValueDifferent node needs a pair.
                sb.AppendLine(nestingString + nodeOut + " = " + node.GetValue() + " <--> " + node.PairedNode.GetValue());
            }
            else if (node.Difference == ValueDifferences.ValueMissing)
            {
                // When the value text equals the property name, the value is left out so the name
                // is not printed twice.
                if (node.PropertyName == node.GetValue())
                {
                    sb.AppendLine(nestingString + nodeOut);
                }
                else
                {
                    sb.AppendLine(nestingString + nodeOut + " = " + node.GetValue());
                }
            }
            else if (node.Difference == ValueDifferences.ChildrenDifferent)
            {
                sb.AppendLine(nestingString + nodeOut);
            }
            else
            {
                sb.AppendLine(nestingString + nodeOut + " = " + node.Difference);
            }
            
            // A missing value is reported as a single line; its children are not listed.
            if (node.Difference == ValueDifferences.ValueMissing)
                return;

            // alreadyOutput makes sure each node's children are written at most once, even if the
            // same node is reached twice.
            if (alreadyOutput.Contains(node) == false)
            {
                alreadyOutput.Add(node);


                // Sorts the list in place by PropertyName, so the order of the tree's children
                // changes for every later reader.
                node.Children.Sort();

                foreach (ObjectNode child in node.Children)
                {
                    DoCombinedOutput(child, alreadyOutput, nesting + 1, sb, sideAName, sideBName, false);

                }
            }
            // On the source side, this adds the paired node's ValueMissing children at the same
            // depth, marked "only in target". The paired node goes into alreadyOutput, so it
            // contributes these lines only once. It is dereferenced, so it must be set.
            if (isSideB == false && alreadyOutput.Contains(node.PairedNode) == false)
            {
                alreadyOutput.Add(node.PairedNode);
                node.PairedNode.children.Sort();
                foreach (ObjectNode child in node.PairedNode.Children.Where(n => n.Difference == ValueDifferences.ValueMissing))
                {
                    DoCombinedOutput(child, alreadyOutput, nesting + 1, sb, sideAName, sideBName, true);
                }
            }
        }

        public override string ToString()
        {
            return this.PropertyName + ": " + this.Difference;
        }

        /// <summary>
        /// Will do an interactive outputing of field and property values.
        /// </summary>
        public string OutputResults()
        {
            StringBuilder sb = new StringBuilder();
            List<ObjectNode> alreadyOutput = new List<ObjectNode>();


            DoOutput(this, alreadyOutput, 0, sb);
            return sb.ToString();
        }

        private void DoOutput(ObjectNode node, List<ObjectNode> alreadyOutput, int nesting, StringBuilder sb)
        {
            string nestingString = "";
            while (nestingString.Length < nesting * 2)
            {
                nestingString += " ";
            }

            // Same walk as DoCombinedOutput but without the column markers or the target-side
            // pass. The Difference name is written into the line itself.
            if (node.Difference == ValueDifferences.None)
                return;

            string nodeOut = node.PropertyName;
            if (node.Index != 0)
                nodeOut += "[" + node.Index + "]";

            if (node.Difference == ValueDifferences.ValueDifferent)
            {
                sb.AppendLine(nestingString + nodeOut + " = " + node.Difference + " : " + node.GetValue() + " <> " + node.PairedNode.GetValue());
            }
            else if (node.Difference == ValueDifferences.ValueMissing)
            {
                if (node.PropertyName == node.GetValue())
                {
                    sb.AppendLine(nestingString + nodeOut + " = " + node.Difference);
                }
                else
                {
                    sb.AppendLine(nestingString + nodeOut + " = " + node.Difference + " : " + node.GetValue());
                }
            }
            else if (node.Difference == ValueDifferences.ChildrenDifferent)
            {
                sb.AppendLine(nestingString + nodeOut);
            }
            else
            {
                sb.AppendLine(nestingString + nodeOut + " = " + node.Difference);
            }

            if (node.Difference == ValueDifferences.ValueMissing)
                return;

            if (alreadyOutput.Contains(node) == false)
            {
                alreadyOutput.Add(node);


                node.Children.Sort();

                foreach (ObjectNode child in node.Children)
                {
                    DoOutput(child, alreadyOutput, nesting + 1, sb);

                }
            }
        }




        /// <summary>
        /// Orders nodes by PropertyName for the Children.Sort calls above. A non-node argument, or
        /// a null name on either side, counts as equal (0).
        /// </summary>
        public int CompareTo(object obj)
        {
            if (obj is ObjectNode)
            {

                if ((this.PropertyName != null) && ((obj as ObjectNode).PropertyName != null))
                    return this.PropertyName.CompareTo((obj as ObjectNode).PropertyName);
            }
            return 0;
        }
        
    }
}
