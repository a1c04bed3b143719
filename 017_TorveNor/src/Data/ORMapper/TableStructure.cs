/*
 * Describes a table's schema for the ORM: its name, an optional view name, a previous name, and
 * lists of columns and indexes. The Fields and Indexes lists are created with the object and have
 * no setters, so callers add entries to them in place. TableFieldStructure turns a .NET type into
 * a database column type and default value through a driver's mapping converter, unless the caller
 * supplies the column type directly. TableIndex holds an index definition and compares two indexes
 * either with or without their names.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Utilities;

namespace TorveNor.Data.ORMapper
{
    public class TableStructure
    {
        public String TableName { get; set; }
        public String ViewName { get; set; }
        public String RenamedFromName { get; set; }

        #region Fields
        private List<TableFieldStructure> fields = new List<TableFieldStructure>();
        public List<TableFieldStructure> Fields
        {
            get { return fields; }
        }
        #endregion

        #region Indexes
        private List<TableIndex> indexes = new List<TableIndex>();
        public List<TableIndex> Indexes
        {
            get { return indexes; }
        }
        #endregion

        public TableStructure()
        {

        }


        /// <summary>
        /// Describes one column. Only the constructors set FieldType. DeclaringType, IsIdentity and
        /// RenamedFromName are left at null or false until set afterwards.
        /// </summary>
        public class TableFieldStructure
        {
            /// <summary>
            /// Resolves the column type and default through the shared DynamicORM.DatabaseDriver.
            /// If that driver has no converter for fieldType, it throws InvalidFieldTypeException
            /// before Nullable and DefaultValue are set. The message is the translated text
            /// followed by " Field:name Type:type".
            /// </summary>
            public TableFieldStructure(string name, Type fieldType, bool nullable, object defaultValue)
            {
                Name = name;
                FieldType = fieldType;

                IORMFieldConverter converter = DynamicORM.DatabaseDriver.GetMappingConverter(fieldType);
                if (converter == null)
                {
                    throw new InvalidFieldTypeException(Translation.Translate("could not find converter for") + String.Format(" Field:{0} Type:{1}", name, fieldType));
                }
                FieldDBType = converter.GetSqlDataType();

                Nullable = nullable;

                DefaultValue = DynamicORM.DatabaseDriver.GetDefaultColumnValueForType(fieldType, defaultValue);
            }

            /// <summary>
            /// Does the same lookup against the driver passed in instead of
            /// DynamicORM.DatabaseDriver, and throws the same exception when no converter is found.
            /// </summary>
            public TableFieldStructure(IORMDatabaseInterface driver, string name, Type fieldType, bool nullable, object defaultValue)
            {
                Name = name;

                IORMFieldConverter converter = driver.GetMappingConverter(fieldType);
                if (converter == null)
                {
                    throw new InvalidFieldTypeException(Translation.Translate("could not find converter for") + String.Format(" Field:{0} Type:{1}", name, fieldType));
                }
                FieldDBType = converter.GetSqlDataType();
                FieldType = fieldType;
                Nullable = nullable;

                DefaultValue = driver.GetDefaultColumnValueForType(fieldType, defaultValue);
            }

            /// <summary>
            /// Skips the converter lookup entirely. fieldDBType is taken as given, and defaultValue
            /// is stored as passed rather than mapped by a driver.
            /// </summary>
            public TableFieldStructure(string name, Type fieldType, string fieldDBType, bool nullable, object defaultValue)
            {
                Name = name;
                FieldDBType = fieldDBType;
                FieldType = fieldType;

                Nullable = nullable;

                DefaultValue = defaultValue;
            }


            public string Name { get; set; }

            public Type FieldType { get; private set; }

            public Type DeclaringType { get; set; }

            public string FieldDBType { get; set; }

            public Boolean Nullable { get; set; }

            public Object DefaultValue { get; set; }

            public Boolean IsIdentity { get; set; }

            public String RenamedFromName { get; set; }

        }

        /// <summary>
        /// Describes an index by its name, its column names and the unique and primary flags. All
        /// three constructors leave IndexIsPrimary false.
        /// </summary>
        public class TableIndex
        {
            #region Instance properties

            private bool indexIsUnique;
            private bool indexIsPrimary;
            #endregion

            #region Constructor
            public TableIndex(String indexName, String[] fields, bool indexIsUnique)
            {
                this.IndexName = indexName;
                this.Fields = fields;
                this.indexIsUnique = indexIsUnique;
            }

            /// <summary>
            /// Leaves IndexName null and IndexIsUnique false.
            /// </summary>
            public TableIndex(String[] fields)
            {
                this.Fields = fields;
            }


            public TableIndex(String[] fields, bool indexIsUnique)
            {
                this.Fields = fields;
                this.indexIsUnique = indexIsUnique;
            }
            #endregion

            #region Instance public field access
            /// <summary>
            /// Setting true also sets the unique flag to true, because a primary index is unique.
            /// Setting false leaves the unique flag as it was.
            /// </summary>
            public bool IndexIsPrimary
            {
                set
                {
                    this.indexIsPrimary = value;

                    if (this.indexIsPrimary)
                    {
                        this.indexIsUnique = true;
                    }
                }

                get
                {
                    return this.indexIsPrimary;
                }
            }

            public String IndexName { get; set; }
            public String[] Fields { get; set; }

            public bool IndexIsUnique
            {
                set
                {
                    this.indexIsUnique = value;
                }
                get
                {
                    return this.indexIsUnique;
                }
            }
            #endregion

            /// <summary>
            /// Matches on the name ignoring case, then on the primary and unique flags, then on the
            /// number of fields. After that, each field here must appear somewhere in the other
            /// index's list, ignoring case and order. Example: ("Id","name") matches ("NAME","id").
            /// This is an overload that takes a TableIndex, not an override of object.Equals.
            /// </summary>
            public Boolean Equals(TableIndex index)
            {
                if (!this.IndexName.Equals(index.IndexName, StringComparison.OrdinalIgnoreCase))
                    return false;

                if (this.IndexIsPrimary != index.IndexIsPrimary)
                    return false;

                if (this.indexIsUnique != index.indexIsUnique)
                    return false;

                if (this.Fields.Count() != index.Fields.Count())
                    return false;

                for (int i = 0; i < this.Fields.Count(); i++)
                {
                    if (index.Fields.Count(f => f.Equals(this.Fields[i], StringComparison.OrdinalIgnoreCase)) == 0)
                        return false;
                }

                return true;
            }

            /// <summary>
            /// Makes the same checks as Equals but skips the name, so two indexes with different
            /// names and the same flags and columns compare as the same.
            /// </summary>
            public Boolean IsStructureSame(TableIndex index)
            {
                if (this.IndexIsPrimary != index.IndexIsPrimary)
                    return false;

                if (this.indexIsUnique != index.indexIsUnique)
                    return false;

                if (this.Fields.Count() != index.Fields.Count())
                    return false;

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
