/*
 * Describes a table's schema in memory: its name, an optional view name and previous name, plus
 * lists of field and index descriptions. Both lists are created once and exposed without setters,
 * so callers add to them instead of replacing them. TableIndex compares two index descriptions,
 * with Equals including the name and IsStructureSame ignoring it. Both comparisons ignore field
 * order and letter case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper.DatabaseDrivers;

namespace TorveNor.Data.ORMapper
{
    public class TableStructure
    {
        private List<TableFieldStructure> fields = new List<TableFieldStructure>();
        private List<TableIndex> indexes = new List<TableIndex>();

        public string TableName { get; set; }

        /// <summary>
        /// Added for Oracle to handle views (which are reserved words)
        /// </summary>
        public string ViewName { get; set; }
        /// <summary>
        /// Added to allow tables to be renamed
        /// </summary>
        public string RenamedFromName { get; set; }

        /// <summary>
        /// These are live references to the internal lists, so changes made through them change
        /// this structure.
        /// </summary>
        public List<TableFieldStructure> Fields { get { return fields; } }
        public List<TableIndex> Indexes { get { return indexes; } }
        public class TableFieldStructure
        {
            public TableFieldStructure(string name, Type fieldType, string fieldDBType, bool nullable, object defaultValue)
            {
                this.Name = name;
                this.FieldDBType = fieldDBType;
                this.FieldType = fieldType;
                this.Nullable = nullable;
                this.DefaultValue = defaultValue;
            }

            public string Name { get; set; }
            /// <summary>
            /// Only the constructor sets FieldType. The other members stay open for later
            /// adjustment.
            /// </summary>
            public Type FieldType { get; private set; }
            public Type DeclaringType { get; set; }
            public string FieldDBType { get; set; }
            public bool Nullable { get; set; }
            public object DefaultValue { get; set; }
            public bool IsIdentity { get; set; }
            public string RenamedFromName { get; set; }
        }

        public class TableIndex
        {
            /// <summary>
            /// Both flags start false, so the constructors that take no uniqueness argument produce
            /// a non-unique, non-primary index.
            /// </summary>
            private bool indexIsUnique = false;
            private bool indexIsPrimary = false;

            public TableIndex(string indexName, string[] fields, bool indexIsUnique)
            {
                this.IndexName = indexName;
                this.Fields = fields;
                this.indexIsUnique = indexIsUnique;
            }

            public TableIndex(string[] fields)
            {
                this.Fields = fields;
            }

            public TableIndex(string[] fields, bool indexIsUnique)
            {
                this.Fields = fields;
                this.indexIsUnique = indexIsUnique;
            }

            public bool IndexIsPrimary
            {
                get
                {
                    return this.indexIsPrimary;
                }
                set
                {
                    // Marking an index primary also makes it unique. Clearing the primary flag
                    // leaves uniqueness as it was, so primary then false keeps the index unique.
                    this.indexIsPrimary = value;
                    if (this.indexIsPrimary) this.indexIsUnique = true;
                }
            }

            public string IndexName { get; set; }

            public string[] Fields { get; set; }

            public bool IndexIsUnique
            {
                get
                {
                    return this.indexIsUnique;
                }
                set
                {
                    this.indexIsUnique = value;
                }
            }

            public bool Equals(TableIndex index)
            {
                // Names are compared with ordinal case-insensitive matching, so "IX_A" equals
                // "ix_a", and two null names also match. A null argument throws when its members
                // are read.
                if (!string.Equals(this.IndexName, index.IndexName, StringComparison.OrdinalIgnoreCase))
                    return false;
                else if (this.IndexIsPrimary != index.IndexIsPrimary)
                    return false;
                else if (this.indexIsUnique != index.indexIsUnique)
                    return false;
                else if (this.Fields.Count() != index.Fields.Count())
                    return false;
                else
                {
                    // Fields are matched as membership rather than by position, so {"A","B"}
                    // matches {"b","a"}.
                    for (int i = 0; i < this.Fields.Count(); i++)
                    {
                        if (index.Fields.Count(f => f.Equals(this.Fields[i], StringComparison.OrdinalIgnoreCase)) == 0)
                            return false;
                    }
                    return true;
                }
            }

            /// <summary>
            /// This function checks only the index structure and fields and does not check the index name.  
            /// </summary>
            public bool IsStructureSame(TableIndex index)
            {
                // These are the same checks as Equals without the name test, so indexes that
                // differ only in name compare as the same.
                if (this.IndexIsPrimary != index.IndexIsPrimary)
                    return false;
                else if (this.indexIsUnique != index.indexIsUnique)
                    return false;
                if (this.Fields.Count() != index.Fields.Count())
                    return false;
                else
                {
                    for (int i = 0; i < this.Fields.Count(); i++)
                    {
                        if (index.Fields.Count(f => f.Equals(this.Fields[i], StringComparison.OrdinalIgnoreCase)) == 0)
                            return false;
                    }
                    return true;
                }
            }
        }
    }
}
