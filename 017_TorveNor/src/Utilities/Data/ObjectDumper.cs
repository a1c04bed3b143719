/*
 * Writes a readable text dump of an object graph to a TextWriter, Console.Out by default. Each
 * static Write call builds a fresh dumper that holds the current column, the current indent level
 * and the maximum nesting depth. WriteObject prints scalars, byte arrays and self-describing
 * objects on one line. It walks collections item by item. For other objects it writes all members
 * as name=value pairs on a single tab-aligned line, then recurses into the reference-typed members
 * while the level is below the depth limit. Failures while unwrapping references or reading
 * members are logged as warnings, and the dump carries on.
 */
using System;
using System.Collections;
using System.IO;
using TorveNor.Design.Flow.Mapping;


namespace TorveNor.Utilities.Data
{
    public class ObjectDumper
    {
        /// <summary>
        /// Column reached on the current line, counted only by Write; WriteTab uses it to align
        /// columns.
        /// </summary>
        int pos;
        /// <summary>
        /// Current nesting level, raised around each recursive WriteObject call and lowered after
        /// it, and used as the number of two-space indents.
        /// </summary>
        int level;
        /// <summary>
        /// Maximum level to recurse into; at 0 nested collections and complex members show only as
        /// "..." or "{ }".
        /// </summary>
        int depth;
        TextWriter writer;

 
        /// <summary>
        /// Entry point with depth 0, so only the top-level object is expanded.
        /// </summary>
        public static void Write(object element)
        {
            Write(element, 0);
        }

        public static void Write(object element, int depth)
        {
            Write(element, depth, Console.Out);
        }

        /// <summary>
        /// Each call gets its own dumper instance, so pos and level always start at zero.
        /// </summary>
        public static void Write(object element, int depth, TextWriter log)
        {
            ObjectDumper dumper = new ObjectDumper(depth);
            dumper.writer = log;
            dumper.WriteObject(null, element);
            
        }

        ObjectDumper(int depth)
        {
            this.depth = depth;
        }

        /// <summary>
        /// Null strings are skipped, so a null prefix prints nothing.
        /// </summary>
        void Write(string s)
        {
            if (s != null)
            {
                writer.Write(s);
                pos += s.Length;
            }
        }

        /// <summary>
        /// Writes directly to the writer without going through Write, so indent spaces are not
        /// counted in pos, and tab alignment is measured from the end of the indent.
        /// </summary>
        void WriteIndent()
        {
            for (int i = 0; i < level; i++) writer.Write("  ");
        }
        
        void WriteLine()
        {
            writer.WriteLine();
            pos = 0;
        }
        
        /// <summary>
        /// Always adds at least two spaces, then pads pos up to the next multiple of 8; e.g. pos 13
        /// becomes 15 after the two spaces and 16 after padding, while pos 6 stops at 8.
        /// </summary>
        void WriteTab()
        {
            
            Write("  ");
            while (pos % 8 != 0) Write(" ");
        }
        

        void WriteObject(string prefix, object element)
        {
            try
            {
                // Data references are replaced by the value they point to, so the checks below see
                // the referenced object.
                if (element is  AbstractDataReference)
                {
                    element = ((AbstractDataReference) element).GetValue();
                }

            }
            catch (Exception ex)
            {

                // On failure the element becomes a label string, which the scalar branch below
                // then prints on its own line.
                new Log("Flow Engine").Warn("could not dump object " + ex.ToString());
                element = "Data Reference: " + element.GetType().Name;
            }

            // handle byte arrays
            if (element is byte[])
            {

                // Byte arrays print only their size, formatted by StringUtils.GetSize, and never
                // their contents.
                WriteIndent();
                Write(prefix);
                WriteValue(string.Format("Length: {0}",  StringUtils.GetSize(((byte[]) element).LongLength )));
                WriteLine();
                return;
            }


            // If a base type (value type or string), handle as a single value.
            // There is no data to show.
            if (element == null || element is ValueType || element is string)
            {
                // Null, value types and strings end here on one line; WriteValue picks how each is
                // shown.
                WriteIndent();
                Write(prefix);
                WriteValue(element);

                WriteLine();
                return;
            }

            IEnumerable enumerableElement = element as IEnumerable;


            // If IEnumerable, handle each element.
            if (enumerableElement != null)
            {
                // Items share the collection's prefix and level, so a flat list prints one line
                // per item.
                foreach (object item in enumerableElement)
                {
                    // If an enumerable, indent it, label it as an IEnumerable, and dump its items
                    if (item is IEnumerable && !(item is string))
                    {
                        WriteIndent();
                        Write(prefix);
                        Write("...");
                        WriteLine();
                        // Nested collections are marked with a "..." line and expanded one level
                        // deeper only while under the depth limit.
                        if (level < depth)
                        {
                            level++;
                            WriteObject(prefix, item);
                            level--;
                        }
                    }


                    // Otherwise, simply output the element as if it was the only element in the IEnumerable
                    else
                    {
                        // Items that are not themselves collections go back through WriteObject,
                        // so scalars, byte arrays and objects inside a list are handled as at the
                        // top level.
                        WriteObject(prefix, item);
                    }
                }
            }
            else
            {

                // Objects that describe themselves are written through DescribeObject and stop
                // here without a member walk.
                if (element is IObjectDumpDescribeMe)
                {
                    WriteIndent();
                    Write(prefix);
                    Write((element as IObjectDumpDescribeMe).DescribeObject());
                    return;
                }

                // Types the describer factory supports also bypass the member walk and use the
                // factory's describer.
                if (ObjectDumpDescriberFactory.Instance.IsTypeSupported(element.GetType()))
                {
                    WriteIndent();
                    Write(prefix);
                    Write(ObjectDumpDescriberFactory.Instance.GetObject(element.GetType()).DescribeObject(element));
                    return;
                }


                // Otherwise, get the members for the object and order them
                DataMemberAccessor[] memberAccessors = DataUtilities.GetDataMemberAccessorsForClass(element.GetType());

                // Start on a new line
                WriteIndent();
                Write(prefix);

                // Dump the simple elements on one line
                bool first = false;
                // First pass: all members go on one line, value-typed and string members with
                // their value and others as "..." or "{ }" placeholders.
                foreach(DataMemberAccessor memberAccessor in memberAccessors)
                {
                    // Despite its name, first becomes true after the first member is written, so
                    // WriteTab separates every member but the first.
                    if (first)
                    {
                        WriteTab();
                    }
                    else
                    {
                        first = true;
                    }

                    Write(memberAccessor.Name);
                    Write("=");

                    Type memberType = memberAccessor.DataType;

                    // Handle value types and strings
                    if (memberType.IsValueType || memberType == typeof(string))
                    {
                        WriteValue(memberAccessor.GetValue(element));
                    }

                    // Handle lists
                    else if (typeof(IEnumerable).IsAssignableFrom(memberType))
                    {
                        Write("...");
                    }

                    // Handle complicated structures
                    else
                    {
                        Write("{ }");
                    }

                }
                // Ends the member line only if at least one member was written, so a type without
                // members leaves the cursor after the prefix.
                if (first)
                {
                    WriteLine();
                }

                // Dump each of the complicated members
                if (level < depth)
                {
                    // Second pass: each non-null member that is neither a value type nor a string
                    // is dumped as its own indented block labelled "Name: ".
                    foreach (DataMemberAccessor memberAccessor in memberAccessors)
                    {
                        // A failing member getter is logged and skipped, so the remaining members
                        // are still dumped.
                        try
                        {
                            Type memberType = memberAccessor.DataType;


                            // Skip value types and strings
                            if (!memberType.IsValueType && memberType != typeof(string))
                            {
                                object memberElement = memberAccessor.GetValue(element);
                                if (memberElement != null)
                                {
                                    level++;
                                    WriteObject(memberAccessor.Name + ": ", memberElement);
                                    level--;
                                }
                            }

                        }
                        catch (Exception ex)
                        {
                            new Log("Utilities").Warn("Could not output property " + memberAccessor.Name + " for flow debug info on object type " + element.GetType().Name);
                            new Log("Utilities").Warn(ex.ToString());
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Formats a single value: null prints as "null", DateTime as a short date, other value
        /// types and strings via ToString, and collections and other objects as placeholders.
        /// </summary>
        void WriteValue(object o)
        {
            if (o == null)
            {
                Write("null");
            }
            else if (o is DateTime)
            {
                // ToShortDateString follows the current culture and drops the time of day.
                Write(((DateTime)o).ToShortDateString());

            }
            else if (o is ValueType || o is string)
            {
                Write(o.ToString());

            }
            else if (o is IEnumerable)
            {
                Write("...");
            }
            else
            {
                Write("{ }");
            }

        }
    }
}
