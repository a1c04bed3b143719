/*
 * Converts row and column layout definitions to and from strings, where a number with a trailing +
 * means a growing entry, a trailing * a resizing one, and no suffix a fixed size.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Welnotec.Designers.Forms.Containers.Internals;

namespace Welnotec.Designers.Forms.Containers
{
    public static class GridDataUtil
    {
        /// <summary>
        /// Produces a list of string representations of Advanced Row Definitions
        /// </summary>        
        public static string[] GetAdvancedRowDefinition(SilverGridLayoutEntity[] rows)
        {
            return rows.Select(x => x.ToString()).ToArray();
        }
        /// <summary>
        /// Reads <see cref="SilverGridLayoutEntity"/> instances from string definitions.
        /// </summary>
        public static T[] GetEntitiesFromStrings<T>(string[] defs) where T: SilverGridLayoutEntity, new()
        {
            List<T> rowDefs = new List<T>();
            // A null array yields an empty result, and null or empty strings are skipped, so the
            // output can be shorter than the input.
            foreach (string def in (defs ?? new string[0]))
            {
                if (!String.IsNullOrEmpty(def))
                {
                    var rowDef = GetEntityFromString<T>(def);
                    rowDefs.Add(rowDef);
                }
            }
            return rowDefs.ToArray();
        }

        public static T GetEntityFromString<T>(string def) where T: SilverGridLayoutEntity, new()
        {
            string val = def;
            // Fixed is the default; only a trailing + or * changes it.
            T rowDef = new T() { LayoutType = LayoutElementType.Fixed };
            if (def.EndsWith("+"))
            {
                rowDef.LayoutType = LayoutElementType.Grow;
                // Replace removes every + in the string, so "40+" gives Grow with RequestedSize
                // 40.
                val = def.Replace("+", String.Empty);
            }
            if (def.EndsWith("*"))
            {
                rowDef.LayoutType = LayoutElementType.Resize;
                val = def.Replace("*", String.Empty);
            }
            // double.Parse throws on text that is not a number, so one bad definition fails the
            // whole GetEntitiesFromStrings call.
            rowDef.RequestedSize = double.Parse(val);
            return rowDef;
        }
    }
}
