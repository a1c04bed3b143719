/*
 * Represents one value in a tree built from an object graph for comparison. Each node holds the
 * value, the accessor it was read through, its parent, its children and the name shown in output.
 * ObjectNodeService builds two trees, pairs their nodes and sets each Difference; the Difference
 * setter marks ancestors so that a deep change is visible from the root. The output methods print
 * only nodes whose Difference is not None, as indented text, as combined two-sided text or as
 * JSON, and each walk tracks nodes already printed.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.Utilities.Logging;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace TorveNor.Utilities.Data.ObjectComparison
{
    public class ObjectNode : IComparable
    {
        /// <summary>
        /// The top value given to parsing, shared by every node of one tree.
        /// </summary>
        private object rootObject;
        private object myValue;
        private DataMemberAccessor accessor;
        private ObjectNode parent;
        private readonly string _name;
        private ValueDifferences difference;
        private string _prefix;
        private int _index;

        public ObjectNode(object root, object myValue, DataMemberAccessor accessor, ObjectNode parent, string name)
        {
            this.myValue = myValue;
            this.rootObject = root;
            this.accessor = accessor;
            this.parent = parent;
            this._name = name;
        }

        /// <summary>
        /// DoParse fills this list. A node reused for a shared reference can sit in several
        /// parents' lists while its Parent stays the first one.
        /// </summary>
        private List<ObjectNode> children = new List<ObjectNode>();

        public string PropertyName
        {
            get { return _name; }
        }
        public object RootObject
        {
            get { return rootObject; }
        }

        public string Prefix
        {
            get
            {
                return _prefix;
            }
            set
            {
                _prefix = value;
            }
        }

        /// <summary>
        /// Walks Parent links up to the root and then reverses them, so element 0 of Lines under an
        /// Order root yields Order, Lines, 0. A reused node follows only its first parent chain.
        /// </summary>
        public string[] FullPath
        {
            get
            {
                List<string> path = new List<string>();
                ObjectNode node = this;
                while (node != null)
                {
                    path.Add(node.PropertyName);
                    node = node.Parent;
                }
                path.Reverse();
                return path.ToArray();
            }
        }

        /// <summary>
        /// A fresh Guid per node lets ObjectNodeService build keys for node pairs it has already
        /// compared.
        /// </summary>
        private Guid id = Guid.NewGuid();

        /// <summary>
        /// Get Value as string
        /// </summary>
        /// <returns></returns>
        public string GetValue()
        {
            // This text drives value comparison in ObjectNodeService. A null value and a blank
            // string both give empty text. Any other reference type gives only its type name, so
            // two different objects of one class are equal here and can differ only through their
            // children.
            object dc = GetValueData();
            if (dc == null)
                return "";
            if (dc is IObjectComparisonDescriptor)
                return (dc as IObjectComparisonDescriptor).Descriptor;
            if (dc.GetType().IsArray)
                return "Array";
            if (dc.GetType().IsValueType || dc.GetType().IsPrimitive || dc is string)
            {
                if (dc is string && string.IsNullOrWhiteSpace(dc.ToString()))
                    return "";
                return dc.ToString();
            }
            return dc.GetType().GetInnerType().Name;
        }

        public virtual object GetValueData()
        {
            return myValue;
        }

        public DataMemberAccessor Accessor
        {
            get { return accessor; }
        }

        public ObjectNode Parent
        {
            get { return parent; }
        }

        public List<ObjectNode> Children
        {
            get { return children; }
        }

        public ValueDifferences Difference
        {
            get
            {
                return difference;
            }
            set
            {
                difference = value;

                // Every ancestor still at None becomes ChildrenDifferent, and each such assignment
                // reruns this setter for that ancestor. Ancestors already marked keep their value,
                // and the walk goes on to the root. For example, marking a child ValueMissing
                // under an unchanged root turns both its parent and the root ChildrenDifferent.
                // Setting None never clears ancestors.
                var p = Parent;
                // Go up the tree until an object has no difference. tell this object the result of the difference lower in the tree.
                while (p != null)
                {
                    if (p.Difference == ValueDifferences.None)
                        p.Difference = ValueDifferences.ChildrenDifferent;
                    p = p.Parent;
                }

            }
        }

        /// <summary>
        /// DoParse sets this to the position within an array. Because 0 is also the default, the
        /// outputs add a bracketed index only for positions after the first, such as 1[1].
        /// </summary>
        public int Index { get => _index; set => _index = value; }
        public Guid Id => id;

        /// <summary>
        /// The matching node in the other tree, set during comparison. The output code reads it for
        /// ValueDifferent nodes and for target-only children.
        /// </summary>
        private ObjectNode _pairedNode;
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

        public string OutputCombinedResults(string sideAName, string sideBName)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("source = " + sideAName);
            sb.AppendLine("target = " + sideBName);
            sb.AppendLine();
            sb.AppendLine();
            // One list is shared through the whole recursion, so nodes reached by more than one
            // path, or through a cycle, are printed once.
            var alreadyOutput = new List<ObjectNode>();
            DoCombinedOutput(this, alreadyOutput, 0, sb, sideAName, sideBName, false);
            return sb.ToString();
        }

        void DoCombinedOutput(ObjectNode node, List<ObjectNode> alreadyOutput, int nesting, StringBuilder sb, string sideAName, string sideBName, bool isSideB)
        {
            // Indentation is two spaces per nesting level, preceded by a fixed-width tag for the
            // kind of difference.
            string extra = "";
            while (extra.Length < nesting * 2)
                extra += " ";

            if (node.Difference == ValueDifferences.ValueDifferent)
                extra = "[---- diff ----]" + extra;
            else if (node.Difference == ValueDifferences.ValueMissing)
            {
                if (isSideB)
                    extra = "[only in target]" + extra;
                else
                    extra = "[only in source]" + extra;
            }
            else if (node.Difference == ValueDifferences.ChildrenDifferent)
                extra = "[--------------]" + extra;

            // Unchanged nodes print nothing, and their subtrees are not visited.
            if (node.Difference == ValueDifferences.None)
                return;

            string addendum = node.PropertyName;
            if (node.Index != 0)
                addendum += "[" + node.Index.ToString() + "]";

            if (node.Difference == ValueDifferences.ValueDifferent)
                sb.AppendLine(extra + addendum + " = " + node.GetValue() + " <--> " + node.PairedNode.GetValue());
            else if (node.Difference == ValueDifferences.ValueMissing)
            {
                // The name alone is printed when it equals the value text, as for an object root
                // named after its type or an array item named by its descriptor, to avoid
                // repeating it.
                if (node.PropertyName == node.GetValue())
                    sb.AppendLine(extra + addendum);
                else
                    sb.AppendLine(extra + addendum + " = " + node.GetValue());
            }
            else if (node.Difference == ValueDifferences.ChildrenDifferent)
                sb.AppendLine(extra + addendum);
            else
                sb.AppendLine(extra + addendum + " = " + node.Difference.ToString());

            // A missing node has no counterpart, so its children are not printed.
            if (node.Difference == ValueDifferences.ValueMissing)
                return;

            if (!alreadyOutput.Contains(node))
            {
                alreadyOutput.Add(node);
                // The in-place sort orders children by PropertyName through CompareTo, and it also
                // changes the order kept in the tree.
                node.Children.Sort();
                foreach (var child in node.Children)
                {
                    DoCombinedOutput(child, alreadyOutput, nesting + 1, sb, sideAName, sideBName, false);
                }
            }

            // Children of the paired target node that are marked ValueMissing exist only in the
            // target and cannot be reached from side A, so they are printed here under the same
            // parent and tagged target-only.
            if (isSideB == false && !alreadyOutput.Contains(node.PairedNode))
            {
                alreadyOutput.Add(node.PairedNode);
                node.PairedNode.children.Sort();
                foreach (var child in node.PairedNode.Children.Where(n => n.Difference == ValueDifferences.ValueMissing))
                {
                    DoCombinedOutput(child, alreadyOutput, nesting + 1, sb, sideAName, sideBName, true);
                }
            }
        }

        public override string ToString()
        {
            return PropertyName + ": " + this.Difference.ToString();
        }

        /// <summary>
        /// false gives DoOutput's indented text, and true wraps DoJsonOutput in one outer JSON
        /// object. A call with no arguments binds to the parameterless overload below, which
        /// returns the same text as false.
        /// </summary>
        public string OutputResults(bool asJson = false)
        {
            StringBuilder sb = new StringBuilder();
            if (asJson == false)
            {
                DoOutput(this, new List<ObjectNode>(), 0, sb);
            }
            else
            {
                using (TextWriter writer = new StringWriter(sb))
                using (JsonTextWriter jsonWriter = new JsonTextWriter(writer))
                {
                    jsonWriter.WriteStartObject();
                    DoJsonOutput(this, new List<ObjectNode>(), jsonWriter);
                    jsonWriter.WriteEndObject();
                    writer.Flush();
                }
            }

            return sb.ToString();
        }

        void DoOutput(ObjectNode node, List<ObjectNode> alreadyOutput, int nesting, StringBuilder sb)
        {
            if (node.Difference == ValueDifferences.None)
                return;
            string extra = "";
            while (extra.Length < nesting * 2)
                extra += " ";
            string addendum = node.PropertyName;
            if (node.Index != 0)
                addendum += string.Format("[{0}]", node.Index);
            // ValueDifferent lines show this node's value first and the paired node's value after
            // the <> sign.
            if (node.Difference == ValueDifferences.ValueDifferent)
                sb.AppendLine(extra + addendum + " = " + node.Difference.ToString() + " : " + node.GetValue() + " <> " + node.PairedNode.GetValue());
            else if (node.Difference == ValueDifferences.ValueMissing)
            {
                if (node.PropertyName == node.GetValue())
                    sb.AppendLine(extra + addendum + " = " + node.Difference.ToString());
                else
                    sb.AppendLine(extra + addendum + " = " + node.Difference.ToString() + " : " + node.GetValue());
            }
            else if (node.Difference == ValueDifferences.ChildrenDifferent)
                sb.AppendLine(extra + addendum);
            else
                sb.AppendLine(extra + addendum + " = " + node.Difference.ToString());

            if (node.Difference == ValueDifferences.ValueMissing)
                return;

            if (!alreadyOutput.Contains(node))
            {
                alreadyOutput.Add(node);
                node.Children.Sort();
                foreach (var child in node.Children)
                {
                    DoOutput(child, alreadyOutput, nesting + 1, sb);
                }
            }
        }
        private static void DoJsonOutput(ObjectNode node, List<ObjectNode> alreadyOutput, JsonWriter writer)
        {
            // Each printed node becomes a JSON property, named like the text output, that holds
            // __diff plus old and new values or nested child properties.
            if (alreadyOutput.Contains(node) || node.Difference == ValueDifferences.None)
                return;
            alreadyOutput.Add(node);
            string addendum = node.PropertyName;
            if (node.Index != 0)
                addendum += string.Format("[{0}]", node.Index);

            writer.WritePropertyName(addendum);
            writer.WriteStartObject();
            writer.WritePropertyName("__diff");
            writer.WriteValue(node.Difference.ToString());
            switch (node.Difference)
            {
                case ValueDifferences.ValueDifferent:
                    // __old comes from the paired node and __new from this one, so which tree
                    // reads as new depends on the root OutputResults is called on.
                    writer.WritePropertyName("__old");
                    writer.WriteValue(node.PairedNode.GetValue());
                    writer.WritePropertyName("__new");
                    writer.WriteValue(node.GetValue());
                    break;
                case ValueDifferences.ValueMissing:
                    if (!(node.PropertyName == node.GetValue()))
                    {
                        writer.WritePropertyName("__new");
                        writer.WriteValue(node.GetValue());
                    }
                    break;
                // Only ChildrenDifferent nodes nest their children; a ValueDifferent node's
                // children are not written even if they differ.
                case ValueDifferences.ChildrenDifferent:
                    node.Children.Sort();
                    node.Children.ForEach(c => DoJsonOutput(c, alreadyOutput, writer));
                    break;
            }
            writer.WriteEndObject();
        }

        

        public int CompareTo(object obj)
        {
            // Orders by PropertyName using string.CompareTo, which is culture-sensitive. A null
            // name or an argument that is not a node compares as equal.
            if (obj is ObjectNode && PropertyName != null && (obj as ObjectNode).PropertyName != null)
                return PropertyName.CompareTo((obj as ObjectNode).PropertyName);
            return 0;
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
    }
}
