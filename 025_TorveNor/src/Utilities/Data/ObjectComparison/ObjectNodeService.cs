/*
 * Builds a tree of nodes from an object graph by reflection, compares two such trees, and reports
 * the differences as a summary or as text. ParseObject walks properties and array elements into
 * ObjectNode children, and it reuses a node whenever the same reference object is met again, so
 * shared or cyclic references do not recurse forever. CompareObjects parses both values, pairs
 * matching nodes in both directions, and sets each node's Difference, which also flags its
 * ancestors. GetComparisonResult reduces the two roots to one ValueCompareDifferences, while
 * OutputResults and OutputCombinedResults print the marked tree, reading PairedNode to show the
 * other side's value.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Reflection;

namespace TorveNor.Utilities.Data.ObjectComparison
{
    /// <summary>
    /// Allows users to mark a class member as to be excluded when performing object comparisons
    /// </summary>
    public class SkipInComparisonAttribute : Attribute
    {
    }

    /// <summary>
    /// Allows users to mark a class member as to be excluded after the primary or secondary comparison depending on
    /// the desired outcome.
    /// </summary>
    public class SecondaryComparisonAttribute : Attribute
    {
    }

    /// <summary>
    /// One value in a parsed object graph. It holds the value, the member it came from, and its
    /// parent and children, and after comparison it also holds its Difference and the node it was
    /// paired with. When printed, children are sorted by PropertyName through CompareTo.
    /// </summary>
    public class ObjectNode : IComparable
    {
        /// <summary>
        /// The top-level object given to ParseObject; every node of one parse carries this same
        /// reference.
        /// </summary>
        Object rootObject;
        Object myValue;
        /// <summary>
        /// The accessor the value was read through. It is null on the root, and array elements
        /// carry their array's accessor.
        /// </summary>
        DataMemberAccessor accessor;
        /// <summary>
        /// The parent from the first parse that reached this node. A node reused for a shared
        /// reference keeps only that first parent.
        /// </summary>
        ObjectNode parent;
        List<ObjectNode> children = new List<ObjectNode>();
        readonly string _name;
        ValueDifferences difference;
        string _prefix;
        /// <summary>
        /// The position of an array element within its array; it stays at the default 0 for nodes
        /// that are not array elements.
        /// </summary>
        int _index;
        /// <summary>
        /// Fresh for every node; DoComparison concatenates two of these to key each compared pair.
        /// </summary>
        Guid id = Guid.NewGuid();
        /// <summary>
        /// Set in both directions by DoComparison; the output methods read it to print the value on
        /// the other side.
        /// </summary>
        ObjectNode _pairedNode;

        public ObjectNode(Object root, Object myValue, DataMemberAccessor accessor, ObjectNode parent, string name)
        {
            this.myValue = myValue;
            this.rootObject = root;
            this.accessor = accessor;
            this.parent = parent;
            this._name = name;
        }

        public string PropertyName
        {
            get { return this._name; }
        }

        public Object RootObject
        {
            get { return this.rootObject; }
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
        /// Walks up the Parent chain collecting names, then reverses the list so the root comes
        /// first. For a root Order, its Lines property and the element at position 0, it gives
        /// Order, Lines, 0.
        /// </summary>
        public string[] FullPath
        {
            get
            {
                List<string> path = new List<string>();
                for (ObjectNode node = this; node != null; node = node.Parent)
                {
                    path.Add(node.PropertyName);
                }
                path.Reverse();
                return path.ToArray();
            }
        }

        /// <summary>
        /// Reduces the value to the string that DoComparison compares. Null becomes "", and arrays
        /// give Array. Reference objects other than strings give only a type name, so two non-null
        /// objects of the same type are equal at their own level, and any difference must come from
        /// their children.
        /// </summary>
        public string GetValue()
        {
            //might be dangerous if the ToString is badly constructed
            Object value = this.GetValueData();
            if (value == null)
                return "";
            else if (value is IObjectComparisonDescriptor)
            {
                return (value as IObjectComparisonDescriptor).Descriptor;
            }
            else if (value.GetType().IsArray)
            {
                return "Array";
            }
            else if (value.GetType().IsValueType || value.GetType().IsPrimitive || value is String)
            {
                // A blank string and an empty one both give "", so they compare equal here; null
                // against blank is still caught earlier by the nullness test in DoComparison.
                if (value is string && string.IsNullOrWhiteSpace(value.ToString()))
                    return "";
                return value.ToString();
            }
            else
            {
                return value.GetType().GetInnerType().Name;
            }
        }

        /// <summary>
        /// Virtual, and every parse and comparison step reads the value through it, so an override
        /// changes what gets compared.
        /// </summary>
        public virtual Object GetValueData()
        {
            return myValue;
        }

        public DataMemberAccessor Accessor
        {
            get { return this.accessor; }
        }

        public ObjectNode Parent
        {
            get { return this.parent; }
        }

        public List<ObjectNode> Children
        {
            get { return this.children; }
        }

        /// <summary>
        /// Every assignment, whatever the value, marks each ancestor still at None as
        /// ChildrenDifferent. That assignment runs this same setter, so the marking climbs to the
        /// root. Ancestors that are already marked keep their own value.
        /// </summary>
        public ValueDifferences Difference
        {
            get
            {
                return this.difference;
            }
            set
            {
                this.difference = value;
                // Mark all the parents as having differences.
                for (ObjectNode node = this.Parent; node != null; node = node.Parent)
                {
                    if(node.Difference == ValueDifferences.None)
                        node.Difference = ValueDifferences.ChildrenDifferent;
                }
            }
        }

        public int Index
        {
            get
            {
                return this._index;
            }
            set
            {
                this._index = value;
            }
        }

        public Guid Id
        {
            get
            {
                return this.id;
            }
        }

        public ObjectNode PairedNode
        {
            get
            {
                return this._pairedNode;
            }
            set
            {
                this._pairedNode = value;
            }
        }

        /// <summary>
        /// Writes a header naming both sides, then one merged tree: the source nodes with their
        /// children, plus the target-only children pulled in from each paired node. One
        /// alreadyOutput list is shared by the whole walk.
        /// </summary>
        public String OutputCombinedResults(string sideAName, string sideBName)
        {
            StringBuilder sb = new StringBuilder();
            sb.AppendLine("source = " + sideAName);
            sb.AppendLine("target = " + sideBName);
            sb.AppendLine();
            sb.AppendLine();
            List<ObjectNode> alreadyOutput = new List<ObjectNode>();
            this.DoCombinedOutput(this, alreadyOutput, 0, sb, sideAName, sideBName, false);
            return sb.ToString();
        }

        // Outputs, merging output that has the same sub values of the objects
        private void DoCombinedOutput(ObjectNode node, List<ObjectNode> alreadyOutput, int nesting, StringBuilder sb, string sideAName, string sideBName, bool isSideB)
        {
            // Indentation is two spaces per nesting level, with a 16-character tag put in front so
            // the names stay aligned. For a source-only node at nesting 2, the line starts with
            // [only in source] followed by four spaces.
            String prefix = "";
            while (prefix.Length < nesting * 2)
            {
                prefix += " ";
            }

            if (node.Difference == ValueDifferences.ValueDifferent)
            {
                prefix = "[---- diff ----]" + prefix;
            }
            else if (node.Difference == ValueDifferences.ValueMissing)
            {
                if (isSideB)
                {
                    prefix = "[only in target]" + prefix;
                }
                else
                {
                    prefix = "[only in source]" + prefix;
                }
            }
            else if (node.Difference == ValueDifferences.ChildrenDifferent)
            {
                prefix = "[--------------]" + prefix;
            }

            // Nodes with no difference are left out together with their whole subtree.
            if (node.Difference == ValueDifferences.None)
                return;

            String name = node.PropertyName;
            if (this.Index != 0)
                name = name + "[" + this.Index.ToString() + "]";

            if (node.Difference == ValueDifferences.ValueDifferent)
            {
                // Prints this side's value beside its paired node's value, for example Count = 3
                // <--> 4.
                sb.AppendLine(prefix + name + " = " + node.GetValue() + " <--> " + node.PairedNode.GetValue());
            }
            else if (node.Difference == ValueDifferences.ValueMissing)
            {
                // When the name already is the value, as for an array element named by its
                // descriptor, the value is not printed a second time.
                if (node.PropertyName == node.GetValue())
                {
                    sb.AppendLine(prefix + name);
                }
                else
                {
                    sb.AppendLine(prefix + name + " = " + node.GetValue());
                }
            }
            else if (node.Difference == ValueDifferences.ChildrenDifferent)
            {
                sb.AppendLine(prefix + name);
            }
            else
            {
                sb.AppendLine(prefix + name + " = " + node.Difference.ToString());
            }

            // A node present on one side only has no counterpart to compare its children against,
            // so its subtree is not printed.
            if (node.Difference == ValueDifferences.ValueMissing)
                return;

            //I will always be added, but only output once
            if (!alreadyOutput.Contains(node))
            {
                alreadyOutput.Add(node);
                node.Children.Sort();
                foreach (ObjectNode child in node.Children)
                {
                    DoCombinedOutput(child, alreadyOutput, nesting + 1, sb, sideAName, sideBName, false);
                }
            }
            // On the source pass, the paired target node's ValueMissing children are the items
            // that only the target has, and they are printed here. Adding the paired node to
            // alreadyOutput keeps them from being printed twice.
            if ((!isSideB) && (!alreadyOutput.Contains(node.PairedNode)))
            {
                alreadyOutput.Add(node.PairedNode);
                node.PairedNode.children.Sort();
                foreach (ObjectNode child in node.PairedNode.Children.Where(n => n.Difference == ValueDifferences.ValueMissing))
                {
                    // Passing true makes these children print with the target tag and keeps the
                    // walk from entering this branch again inside them.
                    DoCombinedOutput(child, alreadyOutput, nesting + 1, sb, sideAName, sideBName, true);
                }
            }
        }

        public override string ToString()
        {
            return this.PropertyName + ": " + this.Difference.ToString();
        }

        /// <summary>
        /// Prints the tree under this node for one side only, putting the Difference name in each
        /// line instead of source and target tags.
        /// </summary>
        public String OutputResults()
        {
            StringBuilder sb = new StringBuilder();
            List<ObjectNode> alreadyOutput = new List<ObjectNode>();
            this.DoOutput(this, alreadyOutput, 0, sb);
            return sb.ToString();
        }

        private void DoOutput(ObjectNode node, List<ObjectNode> alreadyOutput, int nesting, StringBuilder sb)
        {
            String prefix = "";
            while (prefix.Length < nesting * 2)
            {
                prefix += " ";
            }

            if (node.Difference == ValueDifferences.None)
                return;

            String name = node.PropertyName;
            if (this.Index != 0)
                name = name + "[" + this.Index.ToString() + "]";

            if (node.Difference == ValueDifferences.ValueDifferent)
            {
                // Lines read like Count = ValueDifferent : 3 <> 4, so the node needs its
                // PairedNode set.
                sb.AppendLine(prefix + name + " = " + node.Difference.ToString() + " : " + node.GetValue() + " <> " + node.PairedNode.GetValue());
            }
            else if (node.Difference == ValueDifferences.ValueMissing)
            {
                if (node.PropertyName == node.GetValue())
                {
                    sb.AppendLine(prefix + name + " = " + node.Difference.ToString());
                }
                else
                {
                    sb.AppendLine(prefix + name + " = " + node.Difference.ToString() + " : " + node.GetValue());
                }
            }
            else if (node.Difference == ValueDifferences.ChildrenDifferent)
            {
                sb.AppendLine(prefix + name);
            }
            else
            {
                sb.AppendLine(prefix + name + " = " + node.Difference.ToString());
            }

            if (node.Difference == ValueDifferences.ValueMissing)
                return;

            //I will always be added, but only output once
            if (!alreadyOutput.Contains(node))
            {
                alreadyOutput.Add(node);
                node.Children.Sort();
                foreach (ObjectNode child in node.Children)
                {
                    DoOutput(child, alreadyOutput, nesting + 1, sb);
                }
            }
        }


        #region IComparable Members

        /// <summary>
        /// Orders nodes by PropertyName using string CompareTo. If either name is null, or the
        /// other object is not a node, it returns 0, so the sort treats them as equal.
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

        #endregion
    }

    /// <summary>
    /// Has no fields, so each public call builds fresh node trees and fresh tracking sets.
    /// </summary>
    public class ObjectNodeService
    {
        /// <summary>
        /// Runs the comparison in both directions, each with its own set of visited pairs. The
        /// roots it returns carry all the marks and pairings.
        /// </summary>
        private ObjectNodeReturn CompareObjectsNodes(ObjectNode val1, ObjectNode val2)
        {
            DoComparison(val1, val2, new HashSet<string>());
            DoComparison(val2, val1, new HashSet<string>());

            return new ObjectNodeReturn
            {
                Node1 = val1,
                Node2 = val2
            };
        }

        private void DoComparison(ObjectNode n1, ObjectNode n2, HashSet<string> alreadyCompared)
        {
            // The key is the two ids in call order, so each ordered pair is compared only once per
            // pass, which stops cycles through reused nodes from recursing forever.
            string ids = n1.Id.ToString() + n2.Id.ToString();
            if (alreadyCompared.Contains(ids))
                return;
            
            alreadyCompared.Add(ids);

            n1.PairedNode = n2;
            n2.PairedNode = n1;

            // True when exactly one side's value is null. The side that does hold a value is
            // marked ValueMissing, meaning it is missing on the other side, and the children are
            // not compared.
            if (n1.GetValueData() != null != (n2.GetValueData() != null))
            {
                if (n1.GetValueData() == null)
                {
                    n2.Difference = ValueDifferences.ValueMissing;
                }
                else
                {
                    n1.Difference = ValueDifferences.ValueMissing;
                }
            }
            else
            {
                // Compares the GetValue strings by value. Two objects of one type both give the
                // type name, so for them only the children can differ.
                if (n1.GetValue() != n2.GetValue())
                {
                    n1.Difference = ValueDifferences.ValueDifferent;
                    n2.Difference = ValueDifferences.ValueDifferent;
                }


                foreach (ObjectNode child in n1.Children)
                {
                    ObjectNode match = null;

                    // Children whose values implement IObjectComparisonEquals are matched by
                    // IsSameObject, whatever their position. Others are matched by name, which for
                    // array elements is the descriptor or the index. The first match found is
                    // used.
                    if (child.GetValueData() is IObjectComparisonEquals)
                    {
                        match = n2.Children.FirstOrDefault(n2c => (child.GetValueData() as IObjectComparisonEquals).IsSameObject(n2c.GetValueData()));
                    }
                    else
                    {
                        match = n2.Children.FirstOrDefault(n2c => n2c.PropertyName == child.PropertyName);
                    }

                    // Is there a different type?
                    if (match == null)
                    {
                        // A child with no counterpart is marked ValueMissing, and through the
                        // setter this also marks its ancestors ChildrenDifferent.
                        child.Difference = ValueDifferences.ValueMissing;
                    }
                    else
                    {
                        // Is there a different value?
                        DoComparison(child, match, alreadyCompared);
                    }
                }

                // Repeats the matching from n2's side to mark children that only n2 has. Matched
                // pairs are passed as n1 side then n2 side, so their key equals the one the first
                // loop used and they are not compared again.
                foreach (ObjectNode child in n2.Children)
                {
                    ObjectNode match = null;

                    if (child.GetValueData() is IObjectComparisonEquals)
                    {
                        match = n1.Children.FirstOrDefault(n2c => (child.GetValueData() as IObjectComparisonEquals).IsSameObject(n2c.GetValueData()));
                    }
                    else
                    {
                        match = n1.Children.FirstOrDefault(n2c => n2c.PropertyName == child.PropertyName);
                    }

                    if (match == null)
                    {
                        child.Difference = ValueDifferences.ValueMissing;
                    }
                    else
                    {
                        DoComparison(match, child, alreadyCompared);
                    }
                }

                // If only one side is marked, the other side is marked ChildrenDifferent too. For
                // example, when n1 has a child that n2 lacks, the child's mark sets n1 to
                // ChildrenDifferent, and this line then sets n2 the same way.
                if (n1.Difference != ValueDifferences.None && n2.Difference == ValueDifferences.None) n2.Difference = ValueDifferences.ChildrenDifferent;
                if (n2.Difference != ValueDifferences.None && n1.Difference == ValueDifferences.None) n1.Difference = ValueDifferences.ChildrenDifferent;
            }
        }

        /// <summary>
        /// The checks run in order, so a missing side wins over a value difference, and a value
        /// difference wins over a child difference. For example, Node1 ChildrenDifferent with Node2
        /// ValueDifferent gives ValueDifferent. Node1 marked ValueMissing maps to ValueAdded, and
        /// Node2 marked ValueMissing maps to ValueRemove.
        /// </summary>
        public ValueComparisonResult GetComparisonResult(string name, object val1, object val2, bool doSecondaryComparison = false)
        {
            ObjectNodeReturn returnResult = CompareObjects(val1, val2, doSecondaryComparison);

            ValueComparisonResult result = new ValueComparisonResult
            {
                Name = name
            };

            if (returnResult.Node1.Difference == ValueDifferences.None && returnResult.Node2.Difference == ValueDifferences.None)
            {
                result.Differences = ValueCompareDifferences.None;
            }
            else if (returnResult.Node1.Difference == ValueDifferences.ValueMissing)
            {
                result.Differences = ValueCompareDifferences.ValueAdded;
            }
            else if (returnResult.Node2.Difference == ValueDifferences.ValueMissing)
            {
                result.Differences = ValueCompareDifferences.ValueRemove;
            }
            else if (returnResult.Node2.Difference == ValueDifferences.ValueDifferent || returnResult.Node1.Difference == ValueDifferences.ValueDifferent)
            {
                result.Differences = ValueCompareDifferences.ValueDifferent;
            }
            else if (returnResult.Node2.Difference == ValueDifferences.ChildrenDifferent || returnResult.Node1.Difference == ValueDifferences.ChildrenDifferent)
            {
                result.Differences = ValueCompareDifferences.ChildValuesDifferent;
            }
            else
            {
                result.Differences = ValueCompareDifferences.ValueDifferent;
            }

            return result;
        }

        /// <summary>
        /// Each value is parsed with its own reuse list, so the same object passed on both sides
        /// still yields two distinct trees.
        /// </summary>
        public ObjectNodeReturn CompareObjects(object val1, object val2, bool doSecondaryComparison = false)
        {
            ObjectNode val1Parsed = this.ParseObject(val1, doSecondaryComparison);
            ObjectNode val2Parsed = this.ParseObject(val2, doSecondaryComparison);
            return CompareObjectsNodes(val1Parsed, val2Parsed);
        }

        /// <summary>
        /// The value must not be null, because its runtime type's name becomes the root's
        /// PropertyName. The root has no parent and no accessor.
        /// </summary>
        public ObjectNode ParseObject(Object value, bool doSecondaryComparison = false)
        {
            return DoParse(null, value, value, null, new List<ObjectNode>(), value.GetType().Name, doSecondaryComparison);
        }

        private ObjectNode DoParse(ObjectNode parent, Object rootValue, Object v, DataMemberAccessor accessor, List<ObjectNode> alreadyParsed, string name, bool doSecondaryComparison)
        {
            ObjectNode node = null;

            // Only reference-like values are looked up by reference in alreadyParsed. Enums,
            // primitives, strings, DateTime and nullables always get a node of their own.
            if (v != null && !v.GetType().IsEnum && !v.GetType().IsPrimitive && !(v is string) && !(v is DateTime) && !v.GetType().IsNullable())
            {
                node = alreadyParsed.FirstOrDefault(p => p.GetValueData() == v);
            }

            // Returning the existing node means a shared or cyclic reference shows up as the same
            // node under several parents, and its subtree is built only once.
            if (node != null)
                return node;

            node = new ObjectNode(rootValue, v, accessor, parent, name);
            Object value = node.GetValueData();

            if (value != null && !value.GetType().IsPrimitive)
                alreadyParsed.Add(node);

            if (value == null)
                return node;

            // Elements become children named by their descriptor, or else by their position, and
            // Index is set to the position. Elements whose type comes from the assembly holding
            // string are turned into their string form first, so they become leaves compared by
            // text.
            if (value.GetType().IsArray)
            {
                if (((value as Array).GetType().GetElementType()) is IComparable)
                {
                    Array.Sort(value as Array);
                }
                System.Collections.IEnumerator arrayEnum = (value as Array).GetEnumerator();
                int i = 0;
                while (arrayEnum.MoveNext())
                {
                    string p = arrayEnum.Current is IObjectComparisonDescriptor ? (arrayEnum.Current as IObjectComparisonDescriptor).Descriptor : i.ToString();
                    var item = arrayEnum.Current;
                    if (item != null && item.GetType().Assembly == typeof(string).Assembly)
                        item = item.ToString();

                    ObjectNode list = this.DoParse(node, rootValue, item, accessor, alreadyParsed, p, doSecondaryComparison);
                    list.Index = i;
                    node.Children.Add(list);
                    i++;
                }
            }
            else if (!value.GetType().IsValueType && !value.GetType().IsPrimitive && value.GetType() != typeof(string))
            {
                DataMemberAccessor[] accessors = DataUtilities.GetDataMemberAccessorsForClass(value.GetType().GetInnerType(), true, true, true);
                foreach (DataMemberAccessor dataMemberAccessor in accessors.Where(acc => acc.IsProperty))
                {
                    // Members marked SkipInComparison are always left out. Members marked
                    // SecondaryComparison are left out unless doSecondaryComparison is true.
                    object[] skipAttributes = dataMemberAccessor.GetCustomAttributes(typeof(SkipInComparisonAttribute), true);
                    if (skipAttributes == null || skipAttributes.Length == 0)
                    {
                        if (!doSecondaryComparison)
                        {
                            object[] secondaryComparisonAttributes = dataMemberAccessor.GetCustomAttributes(typeof(SecondaryComparisonAttribute), true);
                            if (secondaryComparisonAttributes != null && secondaryComparisonAttributes.Length > 0)
                            {
                                continue; //We've skipped assigning the value.
                            }
                        }

                        object p = null;
                        try
                        {
                            p = dataMemberAccessor.GetValue(value);
                            // Values from the core library are normalized: collections become
                            // object arrays, so they parse as array nodes, and anything else, such
                            // as a DateTime, becomes its string. A List<int> holding 3 and 5
                            // becomes an array with children 0 and 1 whose values are "3" and "5".
                            if (p != null && p.GetType().Assembly == typeof(string).Assembly)
                            {
                                if (p is System.Collections.IEnumerable && !(p is string))
                                    p = ((System.Collections.IEnumerable)p).Cast<object>().ToArray();
                                else
                                    p = p.ToString();
                            }
                        }
                        catch (Exception ex)
                        {
                            continue;  // We can get a TargetException from this if it's an index property, which we should skip anyway.
                        }

                        if (!dataMemberAccessor.CanRead || !dataMemberAccessor.CanRead)
                        {
                            continue; //We can't read for some reason.  Continue.
                        }

                        // Each child is named after its property, which the name matching in
                        // DoComparison relies on.
                        node.Children.Add(DoParse(node, rootValue, p, dataMemberAccessor, alreadyParsed, dataMemberAccessor.Name, doSecondaryComparison));
                    }
                }
            }
            return node;
        }
    }

    /// <summary>
    /// Holds the two roots after comparison: Node1 from the first value and Node2 from the second,
    /// each carrying its marks and pairings.
    /// </summary>
    public class ObjectNodeReturn
    {
        private ObjectNode node1;
        private ObjectNode node2;

        public ObjectNode Node1
        {
            get
            {
                return this.node1;
            }
            set
            {
                this.node1 = value;
            }
        }

        public ObjectNode Node2
        {
            get
            {
                return this.node2;
            }
            set
            {
                this.node2 = value;
            }
        }
    }
}
