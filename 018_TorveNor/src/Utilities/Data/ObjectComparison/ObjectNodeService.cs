/*
 * Compares two object graphs by turning each into a tree of ObjectNode values and then walking
 * both trees side by side. ParseObject reflects over readable properties and recurses into arrays
 * and class instances. When the same instance shows up again, it reuses the node already built for
 * it. CompareObjects parses both values and runs DoComparison in both directions, giving each pass
 * its own visited set. DoComparison pairs matching nodes, sets the Difference of the paired nodes,
 * and recurses into matched children, so the returned ObjectNodeReturn holds the annotated roots.
 */
using System.Reflection;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Utilities.Data.ObjectComparison
{
    public class ObjectNodeService
    {
        ObjectNodeReturn CompareObjectsNodes(ObjectNode val1, ObjectNode val2)
        {
            // Each pass gets its own visited set, so the second pass, with the arguments swapped,
            // is not cut short by pairs recorded during the first.
            DoComparison(val1, val2, new HashSet<string>());
            DoComparison(val2, val1, new HashSet<string>());
            return new ObjectNodeReturn() { Node1 = val1, Node2 = val2 };
        }

        void DoComparison(ObjectNode n1, ObjectNode n2, HashSet<string> alreadyCompared)
        {
            // The key joins both ids' text in argument order, so visiting (a,b) does not count
            // (b,a) as done.
            var comparisonKey = n1.Id.ToString() + n2.Id.ToString();
            // Prevent Circular Comparisons by tracking if we've already compared these two nodes!
            if (alreadyCompared.Contains(comparisonKey)) { return; }

            // If we MAKE it here, these two nodes have NOT been compared yet, so track it.
            alreadyCompared.Add(comparisonKey);

            // Pairing is recorded before any check, so even nodes found unequal point at their
            // counterpart.
            n1.PairedNode = n2;
            n2.PairedNode = n1;
            // True when exactly one side holds a value; the side that has the value is the one
            // marked missing. For example, n1 null and n2 "x" marks n2. In this branch, children
            // are not compared.
            if (n1.GetValueData() != null != (n2.GetValueData() != null))
            {
                if (n1.GetValueData() == null)
                    n2.Difference = ValueDifferences.ValueMissing;
                else
                    n1.Difference = ValueDifferences.ValueMissing;
            }
            else
            {
                // GetValue returns display strings, so this compares their text, not references.
                if (n1.GetValue() != n2.GetValue())
                {
                    n1.Difference = ValueDifferences.ValueDifferent;
                    n2.Difference = ValueDifferences.ValueDifferent;
                }
                // A child is matched by IsSameObject when its value implements
                // IObjectComparisonEquals, otherwise by PropertyName; the first match found wins.
                foreach (var child in n1.Children)
                {
                    ObjectNode n2child = null;
                    if (child.GetValueData() is IObjectComparisonEquals)
                    {
                        n2child = n2.Children.FirstOrDefault(n2c => (child.GetValueData() as IObjectComparisonEquals).IsSameObject(n2c.GetValueData()));
                    }
                    else
                    {
                        n2child = n2.Children.FirstOrDefault(n2c => n2c.PropertyName == child.PropertyName);
                    }
                    // An unmatched child is flagged missing and is not recursed into.
                    if (n2child == null)
                    {
                        child.Difference = ValueDifferences.ValueMissing;
                    }
                    else
                    {
                        DoComparison(child, n2child, alreadyCompared);
                    }
                }
                // The mirror loop catches children that exist only on n2. Pairs already compared
                // by the first loop are skipped inside DoComparison, because the arguments keep
                // the n1-side node first and so rebuild the same key.
                foreach (var child in n2.Children)
                {
                    ObjectNode n1child = null;
                    if (child.GetValueData() is IObjectComparisonEquals)
                    {
                        n1child = n1.Children.FirstOrDefault(n2c => (child.GetValueData() as IObjectComparisonEquals).IsSameObject(n2c.GetValueData()));
                    }
                    else
                    {
                        n1child = n1.Children.FirstOrDefault(n2c => n2c.PropertyName == child.PropertyName);
                    }
                    if (n1child == null)
                    {
                        child.Difference = ValueDifferences.ValueMissing;
                    }
                    else
                    {
                        DoComparison(n1child, child, alreadyCompared);
                    }
                }
                // A marked node gives ChildrenDifferent to a partner still at None, so both sides
                // of a pair show a difference; a partner that already has a mark is not
                // overwritten.
                if (n1.Difference != ValueDifferences.None && n2.Difference == ValueDifferences.None)
                    n2.Difference = ValueDifferences.ChildrenDifferent;
                if (n2.Difference != ValueDifferences.None && n1.Difference == ValueDifferences.None)
                    n1.Difference = ValueDifferences.ChildrenDifferent;
            }
        }

        /// <summary>
        /// doSecondaryComparison is passed to both parses; properties carrying
        /// SecondaryComparisonAttribute are included only when it is true.
        /// </summary>
        public ObjectNodeReturn CompareObjects(object val1, object val2, bool doSecondaryComparison = false)
        {
            var n1 = ParseObject(val1, doSecondaryComparison);
            var n2 = ParseObject(val2, doSecondaryComparison);
            return CompareObjectsNodes(n1, n2);
        }

        public ObjectNode ParseObject(object value, bool doSecondaryComparison = false)
        {
            // value must not be null, since its GetType() is read here; the root node is named
            // after its type's short name.
            return DoParse(null, value, value, null, new List<ObjectNode>(), value.GetType().Name, doSecondaryComparison);
        }

        ObjectNode DoParse(ObjectNode parent, object rootValue, object v, DataMemberAccessor accessor, List<ObjectNode> alreadyParsed, string name, bool doSecondaryComparison)
        {
            ObjectNode alreadyParsedValue = null;
            
            // Reuse lookup covers only values that are not enums, primitives, strings, DateTime or
            // nullable types. For the rest, == on object compares references, so a node is reused
            // only for the very same instance, which keeps cycles from recursing forever.
            if (v != null && !v.GetType().IsEnum && !v.GetType().IsPrimitive && !(v is String) && !(v is DateTime) && !v.GetType().IsNullable())
            {
                alreadyParsedValue = alreadyParsed.FirstOrDefault(p => p.GetValueData() == v);
            }

            if (alreadyParsedValue != null)
            {
                return alreadyParsedValue;
            }

            var node = new ObjectNode(rootValue, v, accessor, parent, name);

            var nodeValue = node.GetValueData();

            if (nodeValue != null)
            {
                // The node is registered before its children are parsed, so a child that refers
                // back to an ancestor gets the ancestor's node instead of looping.
                if (!nodeValue.GetType().IsPrimitive) alreadyParsed.Add(node);
            }
            if (nodeValue == null)
            {
                // NULL value Do nothing
            }
            else
            {
                // Array elements become children named by their
                // IObjectComparisonDescriptor.Descriptor or else by position, e.g. "0", "1", and
                // each child's Index is set to that position.
                if (nodeValue is Array)
                {
                    var nodeValueArray = nodeValue as Array;
                    var valueEnumerator = nodeValueArray.GetEnumerator();
                    int i = 0;
                    while (valueEnumerator.MoveNext())
                    {
                        var iValueName = valueEnumerator.Current is IObjectComparisonDescriptor ? (valueEnumerator.Current as IObjectComparisonDescriptor).Descriptor : i.ToString();
                        var iValue = valueEnumerator.Current;
                        // Elements whose type comes from the assembly that defines String are
                        // replaced by their ToString text, so they are compared as strings.
                        if (iValue != null && iValue.GetType().Assembly == typeof(String).Assembly) iValue = iValue.ToString();
                        var parsed = DoParse(node, rootValue, iValue, accessor, alreadyParsed, iValueName, doSecondaryComparison);
                        parsed.Index = i;
                        node.Children.Add(parsed);
                        i++;
                    }
                }
                else
                {
                    // Only class instances other than strings are expanded through reflection;
                    // value types and strings get no children.
                    if (!nodeValue.GetType().IsValueType && !nodeValue.GetType().IsPrimitive && nodeValue.GetType() != typeof(String))
                    {
                        var accessors = DataUtilities.GetDataMemberAccessorsForClass(nodeValue.GetType().GetInnerType(), true, true, true);
                        foreach (var acc in accessors.Where(acc => acc.IsProperty))
                        {
                            // SkipInComparisonAttribute always excludes a property, while
                            // SecondaryComparisonAttribute excludes it only when
                            // doSecondaryComparison is false.
                            var skip = acc.GetCustomAttributes(typeof(SkipInComparisonAttribute), true);
                            if (skip != null && skip.Length != 0)
                                continue;
                            if (!doSecondaryComparison)
                            {
                                var secSkip = acc.GetCustomAttributes(typeof(SecondaryComparisonAttribute), true);
                                if (secSkip != null && secSkip.Length != 0)
                                {
                                    continue;
                                }
                            }

                            
                            object childValue = null;
                            // A getter that throws drops just that property, not the whole parse.
                            try
                            {
                                childValue = acc.GetValue(v);
                                // Values from the core library are flattened: collections other
                                // than strings become object arrays, so the Array branch handles
                                // them on recursion, and anything else becomes its ToString text.
                                if (childValue != null && childValue.GetType().Assembly == typeof(String).Assembly)
                                {
                                    if (childValue is System.Collections.IEnumerable && !(childValue is String))
                                        childValue = ((System.Collections.IEnumerable)childValue).Cast<object>().ToArray();
                                    else
                                        childValue = childValue.ToString();
                                }
                            }
                            catch (Exception)
                            {
                                continue;
                            }
                            if (!acc.CanRead || !acc.CanRead)
                                continue;

                            // The accessor's Name becomes the child's name, and the accessor
                            // itself is passed down to the child node.
                            node.Children.Add(DoParse(node, rootValue, childValue, acc, alreadyParsed, acc.Name, doSecondaryComparison));

                        }
                    }
                }
            }
            return node;
        }
    }
}
