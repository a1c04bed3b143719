/*
 * Exposes one ORM-mapped type, chosen at run time, as a report data source that can be saved,
 * categorised and exported. The wrapped type lives in a single field, set by the constructor, the
 * DynamicType property or Read, and the query, field list, keys and actions are all derived from
 * it. When that type carries an ExtensionForTypeAttribute it is handled as an extension table:
 * Apply, ReportFields, GetKeyFields and GetEntities switch to the extended entity's table and key,
 * and the two tables are joined on a shared key column. Without the attribute, Apply and
 * GetEntities defer to the base report source and GetKeyFields uses the key of T.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Data;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Report.Service.ORMFilters;
using System.Reflection;
using TorveNor.Design.DataStructure;

namespace TorveNor.Design.Report.Service.FilterFactory
{
    [Writable]
    public class DynamicTypeDataSource<T> : BaseORMReportSource<T>,IWritable, ISpecifiedCategoryReportFilter, IExportable where T : BaseORMEntity
    {
        /// <summary>
        /// Backing field for DynamicType; ReportFields reads it directly, while the other members
        /// go through the property.
        /// </summary>
        private Type type;

        /// <summary>
        /// Only this constructor turns on ExposeActions; the Type constructor, which
        /// DynamicTypeFactory uses through Activator, leaves it at whatever the base class sets.
        /// </summary>
        public DynamicTypeDataSource()
        {
            ExposeActions = true;
        }

        public DynamicTypeDataSource(Type t)
        {
            //Sets up the report filter based on the type t
            type = t;
        }



        /// <summary>
        /// For an extension type the base query is replaced: the extended entity's table becomes
        /// the primary table and the extension table is inner-joined to it, so entity rows without
        /// a matching extension row are dropped from the result.
        /// </summary>
        public override void Apply(CompositeSelectStatement statement)
        {
            if (ExtensionForTypeAttribute.Of(DynamicType) != null)
            {
                CheckType();

                // The key column name comes from the extension type and is used on both sides of
                // the join, so the entity table must have a column with the same name.
                string keyFieldName = ORMEntityAttribute.Of(DynamicType).GetKeyName(DynamicType);
                Type entity = ExtensionForTypeAttribute.Of(DynamicType).EntityType;

                CompositeSelectStatement.TableDefinition primaryTable = new CompositeSelectStatement.TableDefinition(ORMEntityAttribute.Of(entity).GetTableName(entity));
                statement.PrimaryTable = primaryTable;

                CompositeSelectStatement.TableDefinition dynamicTableDef = new CompositeSelectStatement.TableDefinition(ORMEntityAttribute.Of(DynamicType).GetTableName(DynamicType));



                // For a key named ID this compares the extension table alias dot ID with the
                // entity table alias dot ID; the aliases come from the two table definitions built
                // above.
                WhereCondition basedForType = new FieldToFieldWhereCondition(string.Format("{0}.{1}", dynamicTableDef.AliasName, keyFieldName), string.Format("{0}.{1}", primaryTable.AliasName, keyFieldName), QueryMatchType.Equals);

                statement.JoinList.Add(new CompositeSelectStatement.JoinDefinition(CompositeSelectStatement.JoinType.InnerJoin, dynamicTableDef, new AndWhereSet(basedForType)));


                // Fields are added only after the primary table and the join are registered,
                // because AddFieldList looks each table up on the statement by name; entity
                // columns are added first, then extension columns.
                this.AddFieldList(entity, statement);
                this.AddFieldList(DynamicType, statement);
            }
            else
            {
                base.Apply(statement);
            }
        }

        /// <summary>
        /// Adds every ORM-mapped member of tableType as a column of that type's table definition in
        /// jSelect; members without ORMFieldAttribute are skipped.
        /// </summary>
        private void AddFieldList(Type tableType, CompositeSelectStatement jSelect)
        {
            String tableName = ORMEntityAttribute.Of(tableType).GetTableName(tableType);
            CompositeSelectStatement.FieldDefinitionCollection fieldList = jSelect.GetTableDefinition(tableName).Fields;

            foreach (DataMemberAccessor accessor in tableType.GetDataMemberAccessorsForClass())
            {
                ORMFieldAttribute fieldAttribute = ORMFieldAttribute.Of(accessor);

                if (fieldAttribute != null)
                {
                    fieldList.Add(new CompositeSelectStatement.FieldDefinition(fieldAttribute.GetFieldName(accessor), false));
                }
            }
        }

        [PropertyHidden]
        public override ReportFieldData[] ReportFields
        {
            get
            {
                // The wrapped type's fields come first and, for an extension type, the extended
                // entity's fields are appended; unlike Apply, nothing is taken from the base class
                // when there is no extension.
                List<ReportFieldData> fields = new List<ReportFieldData>();
                fields.AddRange(GetFields(type));
                if (ExtensionForTypeAttribute.Of(DynamicType) != null)
                    fields.AddRange(GetFields(ExtensionForTypeAttribute.Of(DynamicType).EntityType));
                return fields.ToArray();
            }
        }

        /// <summary>
        /// Builds one ReportFieldData per ORM-mapped member of a, each tagged with a's table name
        /// so fields from the two joined tables stay distinguishable.
        /// </summary>
        private List<ReportFieldData> GetFields(Type a)
        {
            List<ReportFieldData> fields = new List<ReportFieldData>();
            var tableName = ORMEntityAttribute.Of(a).GetTableName(a);
            foreach (DataMemberAccessor accessor in a.GetDataMemberAccessorsForClass(false))
            {
                ORMFieldAttribute fieldAttribute = ORMFieldAttribute.Of(accessor);

                if (fieldAttribute != null)
                {
                    PropertyClassificationAttribute propertyAttribute = PropertyClassificationAttribute.Of(accessor.Target);
                    String fieldName = fieldAttribute.GetFieldName(accessor);
                    // A PropertyClassificationAttribute always supplies the display source, even
                    // when its OverridePropertyName is empty; only without it is the column name
                    // used.
                    String overrideName = propertyAttribute != null ? propertyAttribute.OverridePropertyName : fieldName;
                    var fieldConverter = fieldAttribute.GetConverter(accessor);
                    // Enum members are reported as string columns while the rest keep the member's
                    // own type; the label is the chosen name passed through CapitalizeString with
                    // '_' and a space.
                    fields.Add(new ReportFieldData(tableName, fieldName, StringUtils.CapitalizeString(overrideName, '_', " "), (accessor.DataType.IsEnum) ? typeof(string) : accessor.DataType)
                    {
                        TypeOfFieldConverter = fieldConverter.GetType(),
                        FieldConverter = fieldConverter
                    });
                }
            }
            return fields;
        }

        public override string[] GetKeyFields()
        {
            // Follows the same choice as Apply: the extended entity's key for an extension type,
            // otherwise the key of T.
            if (ExtensionForTypeAttribute.Of(DynamicType) != null)
            {
                Type entityType = ExtensionForTypeAttribute.Of(DynamicType).EntityType;
                return new string[] { ORMEntityAttribute.Of(entityType).GetKeyName(entityType) };
            }
            else
            {
                return new string[1] { ORMEntityAttribute.Of(typeof(T)).GetKeyName(typeof(T)) };
            }
        }

        public override EntityReportAction[] GetEntities(DataRow data)
        {
            // Actions are produced only when ExposeActions is on. For an extension type a single
            // action is built only if the extended entity implements IPlatformEntity; an extension
            // whose entity does not falls through to the empty result at the end.
            if (ExposeActions)
            {
                if (ExtensionForTypeAttribute.Of(DynamicType) != null)
                {
                    Type entityType = ExtensionForTypeAttribute.Of(DynamicType).EntityType;
                    if (typeof(IPlatformEntity).IsAssignableFrom(entityType))
                    {
                        string fieldName = ORMEntityAttribute.Of(entityType).GetKeyName(entityType);
                        // EntityID is read from the row's key column with an as-string cast, so a
                        // key value that is not a string gives a null EntityID.
                        return new EntityReportAction[]
                           {
                                new EntityReportAction(){ EntityID = data[fieldName] as string, EntityTypeName = entityType.FullName }
                           };
                    }
                }
                else
                {
                    return base.GetEntities(data);
                }
            }

            return new EntityReportAction[0];
        }


        [PropertyHidden]
        public Type DynamicType
        {
            get { return type; }
            set { type = value; }
        }

        public string[] Category
        {
            get
            {
                var attr = DynamicType.GetCustomAttribute<DataSourceCategoryAttribute>();
                // Types without a DataSourceCategoryAttribute are filed under a fixed two-level
                // default category.
                return attr == null ? new string[] { "User Defined Types", "Defined Data Sources" } : attr.GetDataSourceCategory();
            }
        }

        public override string ToString()
        {
            // The display text is the wrapped type's name split at camel-case boundaries.
            if (!String.IsNullOrEmpty(DynamicType.Name))
                return DynamicType.Name.SplitCamelCaseString();
            return base.ToString();
         }

        public override bool Equals(object obj)
        {
            if (obj == null)
            {
                return false;
            }
            DynamicTypeDataSource<T> ds = obj as DynamicTypeDataSource<T>;
            if (ds == null)
            {
                return false;
            }
            // Sources are equal when they wrap the same type; GetHashCode hashes that type, so
            // equal sources hash alike.
            return DynamicType == ds.DynamicType;
        }

        public override int GetHashCode()
        {
            // A source with no type hashes to 0, in line with Equals, under which two such sources
            // compare equal.
            return DynamicType == null ? 0 : DynamicType.GetHashCode();
        }

        public override void Read(ReadStream stream)
        {
            // The type is stored by full name under the dynamicType key; when the key is absent
            // DynamicType keeps its current value.
            if (stream.ContainsValue("dynamicType"))
            {
                DynamicType = stream.GetValue<string>("dynamicType").FindTypeByFullName(true);
            }
        }

        public override void Save(WriteStream stream)
        {
            // Nothing is written when no type is set, so reading that stream back leaves
            // DynamicType as it was.
            if (DynamicType != null)
            {
                stream.Add("dynamicType", DynamicType.FullName);
            }
        }

        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            // Works on a copy, so the caller's array is untouched; the data structure definition
            // behind the wrapped type, looked up by full name under the system user context, is
            // appended only when it is itself exportable.
            List<IORMEntity> result = new List<IORMEntity>(entities);
            AbstractDataType defs = DataStructure.DataStructureService.Instance.GetDataStructureByName(new SystemUserContext(), this.DynamicType.FullName);
            if (defs is IExportable)
                result.Add((IORMEntity)defs);
                
            return result.ToArray();
        }
    }
}
