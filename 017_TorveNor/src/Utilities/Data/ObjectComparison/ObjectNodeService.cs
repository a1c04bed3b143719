/*
 * Builds comparison trees from objects by reflection and compares two of them. ParseObject turns a
 * value into an ObjectNode tree of its readable properties and array items. CompareObjects parses
 * both values and pairs the trees, marking each node's Difference. GetComparisonResult condenses
 * the two marked roots into one ValueCompareDifferences value. Nodes are matched by
 * IObjectComparisonEquals, property name or array index, and values are compared as the text that
 * ObjectNode.GetValue produces.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TorveNor.Utilities.Data.ObjectComparison
{
    public class ObjectNodeService
    {

        private ObjectNodeReturn CompareObjectsNodes(ObjectNode val1, ObjectNode val2)
        {
            HashSet<String> alreadyCompared = new HashSet<String>();

            // Keys depend on argument order, so the swapped second pass is not stopped by pairs
            // seen in the first; it walks the matched pairs again with the roles exchanged, and
            // the set only prevents repeats within a pass.
            DoComparison(val1, val2, alreadyCompared);
            DoComparison(val2, val1, alreadyCompared);

            return new ObjectNodeReturn()
            {
                Node1 = val1,
                Node2 = val2
            };
        }

        void DoComparison(ObjectNode n1, ObjectNode n2, HashSet<String> alreadyCompared)
        {
            // Concatenating the two Guids in argument order gives an order-sensitive key, so (a,
            // b) and (b, a) count as different pairs.
            string comparisonKey = n1.Id.ToString() + n2.Id.ToString();
            if (alreadyCompared.Contains(comparisonKey))
                return;
            alreadyCompared.Add(comparisonKey);

            n1.PairedNode = n2;
            n2.PairedNode = n1;

            bool o1Null = n1.GetValueData() == null;
            bool o2Null = n2.GetValueData() == null;

            // When exactly one side is null, the node that has a value is marked ValueMissing, as
            // the value absent from the other side.
            if (o1Null ^ o2Null)
            {
                if (o1Null)
                    n2.Difference = ValueDifferences.ValueMissing;
                else
                    n1.Difference = ValueDifferences.ValueMissing;
                return; // can't iterate children bc it doesn't exist, and can't compare values bc one is null.
            }

            // Both texts come from GetValue, so two non-null objects of one class match here and
            // only their children can differ. Two nulls give empty text on both sides and have no
            // children.
            if (n1.GetValue() != n2.GetValue())
            {
                n1.Difference = ValueDifferences.ValueDifferent;
                n2.Difference = ValueDifferences.ValueDifferent;
            }

            foreach (var child in n1.Children)
            {
                ObjectNode other = null;

                // A child whose value implements IObjectComparisonEquals finds its partner through
                // IsSameObject. Any other child takes the first child of n2 with the same
                // PropertyName; for array items that name is the index text or the descriptor, so
                // items without descriptors pair by position.
                if (child.GetValueData() is IObjectComparisonEquals)
                    other = n2.Children.FirstOrDefault(n2c => (child.GetValueData() as IObjectComparisonEquals).IsSameObject(n2c.GetValueData()));
                else
                    other = n2.Children.FirstOrDefault(n2c => n2c.PropertyName == child.PropertyName);

                // An unmatched child is marked ValueMissing, and through the setter this also
                // marks n1 and its ancestors ChildrenDifferent.
                if (other == null)
                {
                    child.Difference = ValueDifferences.ValueMissing;
                    continue;
                }
                DoComparison(child, other, alreadyCompared);
            }

            foreach (var child in n2.Children)
            {
                ObjectNode other = null;
                if (child.GetValueData() is IObjectComparisonEquals)
                    other = n1.Children.FirstOrDefault(n2c => (child.GetValueData() as IObjectComparisonEquals).IsSameObject(n2c.GetValueData()));
                else
                    other = n1.Children.FirstOrDefault(n2c => n2c.PropertyName == child.PropertyName);

                if (other == null)
                {
                    child.Difference = ValueDifferences.ValueMissing;
                    continue;
                }
                // Arguments stay in n1-side, n2-side order, so the key equals the one built in the
                // first loop and a pair already compared there is skipped.
                DoComparison(other, child, alreadyCompared);
            }

            // When only one side is marked, for example n1 through a child that n2 lacks, the
            // other side becomes ChildrenDifferent so both report a difference.
            if (n1.Difference != ValueDifferences.None && n2.Difference == ValueDifferences.None)
                n2.Difference = ValueDifferences.ChildrenDifferent;
            if (n2.Difference != ValueDifferences.None && n1.Difference == ValueDifferences.None)
                n1.Difference = ValueDifferences.ChildrenDifferent;
        }

        /// <summary>
        /// Simple Comparison method
        /// </summary>
        /// <param name="val1">object 1 to compare</param>
        /// <param name="val2">object 2 to compare</param>
        /// <returns>The Comparison Result, if difference = none, they are equal.</returns>
        public ValueComparisonResult GetComparisonResult(string name, object val1, object val2, bool doSecondaryComparison = false)
        {
            ObjectNodeReturn nodes = CompareObjects(val1, val2, doSecondaryComparison);
            ValueComparisonResult diff = new ValueComparisonResult()
            {
                Name = name
            };

            // The checks run in order, so a missing value wins over a value difference. If val1 is
            // null and val2 is not, DoComparison marks Node2 ValueMissing and the result is
            // ValueRemove; the reverse gives ValueAdded. Objects that differ only in a nested
            // property give ChildValuesDifferent.
            if (nodes.Node1.Difference == ValueDifferences.None && 
                nodes.Node2.Difference == ValueDifferences.None)
                diff.Differences = ValueCompareDifferences.None;
            else if (nodes.Node1.Difference == ValueDifferences.ValueMissing)
                diff.Differences = ValueCompareDifferences.ValueAdded;
            else if (nodes.Node2.Difference == ValueDifferences.ValueMissing)
                diff.Differences = ValueCompareDifferences.ValueRemove;
            else if (nodes.Node2.Difference == ValueDifferences.ValueDifferent || 
                     nodes.Node1.Difference == ValueDifferences.ValueDifferent)
                diff.Differences = ValueCompareDifferences.ValueDifferent;
            else if (nodes.Node2.Difference == ValueDifferences.ChildrenDifferent || 
                     nodes.Node1.Difference == ValueDifferences.ChildrenDifferent)
                diff.Differences = ValueCompareDifferences.ChildValuesDifferent;
            else
                diff.Differences = ValueCompareDifferences.ValueDifferent;

            return diff;
        }

        /// <summary>
        /// This version of comparison compares to object and returns all the different nodes of the two objects, Values , Children etc..
        /// </summary>
        /// <param name="val1">object 1 to compare</param>
        /// <param name="val2">object 2 to compare</param>
        /// <returns>All the differences between the objects</returns>
        public ObjectNodeReturn CompareObjects(object val1, object val2, bool doSecondaryComparison = false)
        {
            // Each side is parsed with its own alreadyParsed list, so node reuse for shared
            // references happens only within one tree.
            ObjectNode node1 = ParseObject(val1, doSecondaryComparison);
            ObjectNode node2 = ParseObject(val2, doSecondaryComparison);

            return CompareObjectsNodes(node1, node2);
        }

        public ObjectNode ParseObject(object value, bool doSecondaryComparison = false)
        {
            // The root node is named after the value's runtime type name, or null when the value
            // is null, and the value itself becomes the root object of every node.
            return DoParse(null, value, value, null, new List<ObjectNode>(), value?.GetType().Name, doSecondaryComparison);
        }

        private ObjectNode DoParse(ObjectNode parent, object rootValue, object v, DataMemberAccessor accessor, List<ObjectNode> alreadyParsed, string name, bool doSecondaryComparison)
        {
            ObjectNode myNode = null;
            // A reference-like value already parsed in this tree returns its existing node. This
            // stops cycles and makes a shared object one node under several parents. Because == on
            // object compares references, boxed structs never match.
            if (v != null && !v.GetType().IsEnum && !v.GetType().IsPrimitive && !(v is string) && !(v is DateTime) && (v.GetType().IsNullable() == false))
                myNode = alreadyParsed.FirstOrDefault((p) => p.GetValueData() == v);

            if (myNode != null)
                return myNode;

            myNode = new ObjectNode(rootValue, v, accessor, parent, name);
            var value = myNode.GetValueData();
            // Only non-primitive values are remembered for reuse.
            if (value != null && !value.GetType().IsPrimitive)
                alreadyParsed.Add(myNode);
            if (value != null)
            {
                if (value is Array)
                {
                    if ((value as Array).GetType().GetElementType() is IComparable)
                        Array.Sort(value as Array);
                    var vals = (value as Array).GetEnumerator();
                    int i = 0;
                    while (vals.MoveNext())
                    {
                        // Items are named by their descriptor when they have one, and otherwise by
                        // index text such as 0, 1 or 2.
                        string itemName = vals.Current is IObjectComparisonDescriptor ? (vals.Current as IObjectComparisonDescriptor).Descriptor : i.ToString();
                        object o = vals.Current;
                        // Items whose type comes from the core library assembly, such as int,
                        // DateTime or Guid, become their string form, so they compare and print as
                        // text.
                        if (o != null && o.GetType().Assembly == typeof(string).Assembly)
                            o = o.ToString();
                        var child = DoParse(myNode, rootValue, o, accessor, alreadyParsed, itemName, doSecondaryComparison);
                        child.Index = i;
                        myNode.Children.Add(child);
                        i++;
                    }
                }
                else
                {
                    // Value types, primitives and strings stay leaves; only other objects have
                    // their properties expanded, so a custom struct compares just by its ToString
                    // text.
                    if (!(value.GetType().IsValueType) && !value.GetType().IsPrimitive && !(value.GetType() == typeof(string)))
                    {
                        //Don't handle indexers, just children properties
                        var accessors = DataUtilities.GetDataMemberAccessorsForClass(value.GetType().GetInnerType(), true, true, true).Where(acc => acc.IsProperty);
                        foreach (var a in accessors)
                        {
                            // Properties marked SkipInComparison are always left out, and those
                            // marked SecondaryComparison are left out only when
                            // doSecondaryComparison is false.
                            var ignoreInCompare = a.GetCustomAttributes(typeof(SkipInComparisonAttribute), true);
                            if (ignoreInCompare != null && ignoreInCompare.Length > 0)
                                continue;

                            if (doSecondaryComparison == false)
                            {
                                var secondaryAsserts = a.GetCustomAttributes(typeof(SecondaryComparisonAttribute), true);
                                if (secondaryAsserts != null && secondaryAsserts.Length > 0)
                                    continue;
                            }

                            object v2 = null;
                            try
                            {
                                v2 = a.GetValue(v);
                                // Values of core-library types are normalised: a non-string
                                // enumerable such as a List of int becomes an object array and is
                                // handled by the array branch, and anything else becomes a string.
                                // A getter that throws just drops that property.
                                if (v2 != null && v2.GetType().Assembly == typeof(string).Assembly)
                                {
                                    if (v2 is System.Collections.IEnumerable && !(v2 is string))
                                        v2 = ((System.Collections.IEnumerable)v2).Cast<object>().ToArray();
                                    else
                                        v2 = v2.ToString();
                                }
                            }
                            catch (Exception)
                            {
                                continue;
                            }

                            if (a.CanRead)
                                myNode.Children.Add(DoParse(myNode, rootValue, v2, a, alreadyParsed, a.Name, doSecondaryComparison));
                        }
                    }
                }
            }

            return myNode;

        }

    }

    /// <summary>
    /// Holds the two compared root nodes; after comparison, each node's PairedNode points into the
    /// other tree.
    /// </summary>
    public class ObjectNodeReturn
    {
        private ObjectNode node1;

        private ObjectNode node2;

        public ObjectNode Node1 { get => node1; set => node1 = value; }
        public ObjectNode Node2 { get => node2; set => node2 = value; }
    }
}
