/*
 * Builds the declared inputs, the validation issues and the select statement for a step that
 * fetches entities of a configured type. Conditions come from two sources: the QueryParams array
 * and the five legacy field and match-type pairs. InputData declares one input per distinct name
 * from both sources. GetSelectStatementForCriteria turns each condition into a where clause whose
 * value is read from the start data under that same name. Member lookups go through GetAccessor on
 * the current entity type, and member types are cached in fieldTypes, which OnTypeChanged
 * discards.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Flow.CoreSteps.DataBase
{
    /// <summary>
    /// Base for steps that select stored entities of one type by conditions. Each condition
    /// compares an entity field with a step input; for folder entities an optional folder id input
    /// narrows the selection to one folder.
    /// </summary>
    [Writable]
    public abstract class AbstractFetchStep : AbstractTypeStep, IDataConsumer, IValidationSource
    {
        /// <summary>
        /// Name of the optional folder input, and also the key read from the start data when adding
        /// the folder clause.
        /// </summary>
        public const string INPUT_NAME_FOLDER_ID = "FolderId";

        /// <summary>
        /// Single conditions of older steps: the field name is also the input name.
        /// </summary>
        [WritableValue]
        protected string field1;
        [WritableValue]
        protected string field2;
        [WritableValue]
        protected string field3;
        [WritableValue]
        protected string field4;
        [WritableValue]
        protected string field5;
        [WritableValue]
        protected QueryMatchType field1MatchType;
        [WritableValue]
        protected QueryMatchType field2MatchType;
        [WritableValue]
        protected QueryMatchType field3MatchType;
        [WritableValue]
        protected QueryMatchType field4MatchType;
        [WritableValue]
        protected QueryMatchType field5MatchType;

        /// <summary>
        /// Condition list as stored; it may be null, so readers go through GetQueryParameters.
        /// </summary>
        [WritableValue]
        private QueryParameters[] queryParams;

        [WritableValue]
        private bool fetchDeletedEntities;

        /// <summary>
        /// Field types looked up on the entity type, by field name; cleared when the type changes.
        /// </summary>
        protected SyncDictionary<string, Type> fieldTypes = new SyncDictionary<string, Type>();

        [PropertyClassification(10, "Conditions", new string[] { "Entity Fetch Definition" })]
        public QueryParameters[] QueryParams
        {
            get { return queryParams; }
            // InputData is announced as changed too, because the declared inputs are derived from
            // the conditions' aliases.
            set
            {
                queryParams = value;
                OnPropertyChange("QueryParams");
                OnPropertyChange("InputData");
            }
        }

        [PropertyClassification(50, "Fetch Deleted Entities", new string[] { "Entity Fetch Definition" })]
        public virtual bool FetchDeletedEntities
        {
            get { return fetchDeletedEntities; }
            set { fetchDeletedEntities = value; }
        }

        protected override void OnTypeChanged()
        {
            // A fresh dictionary is swapped in rather than the old one cleared, and before the
            // base handler runs, so any lookup made during that handler already starts from an
            // empty cache for the new type.
            fieldTypes = new SyncDictionary<string, Type>();
            base.OnTypeChanged();
        }

        protected QueryParameters[] GetQueryParameters()
        {
            // Null becomes an empty array, so every loop over the conditions can skip a null
            // check.
            return queryParams ?? new QueryParameters[0];
        }

        /// <summary>
        /// Inputs the subclass takes besides the condition values.
        /// </summary>
        protected virtual DataDescription[] GetAdditionalInputs()
        {
            return new DataDescription[0];
        }

        public virtual DataDescription[] InputData
        {
            get
            {
                List<DataDescription> inputs = new List<DataDescription>();
                Type entityType = GetEntityType();
                // Without an entity type no field types are known, so no inputs are declared at
                // all, not even the additional ones.
                if (entityType == null)
                {
                    return inputs.ToArray();
                }

                foreach (QueryParameters parameter in GetQueryParameters())
                {
                    // A condition is declared only with both a field name and an alias, and an
                    // alias already declared is skipped; for example, conditions on Status and
                    // Priority both aliased s give one input s, typed after Status because it is
                    // seen first.
                    if (!string.IsNullOrEmpty(parameter.FieldName) && !string.IsNullOrEmpty(parameter.Alias) && inputs.All(i => i.Name != parameter.Alias))
                    {
                        inputs.Add(new DataDescription(new QuameVex(GetFieldType(parameter.FieldName)), parameter.Alias));
                    }
                }

                // Legacy fields use the field name as the input name, blank or whitespace names
                // are skipped, and a name equal to an earlier alias reuses that input.
                foreach (string fieldName in new[] { field1, field2, field3, field4, field5 })
                {
                    if (!string.IsNullOrWhiteSpace(fieldName) && inputs.All(i => i.Name != fieldName))
                    {
                        inputs.Add(new DataDescription(new QuameVex(GetFieldType(fieldName)), fieldName));
                    }
                }

                // Only folder entity types get the FolderId input.
                if (typeof(AbstractFolderEntity).IsAssignableFrom(entityType))
                {
                    inputs.Add(new DataDescription(new QuameVex(typeof(string)), INPUT_NAME_FOLDER_ID, false, true));
                }

                // A subclass returning null adds nothing.
                inputs.AddRange(GetAdditionalInputs() ?? new DataDescription[0]);
                return inputs.ToArray();
            }
        }

        public virtual ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            // A missing type is reported alone, since no condition can be checked without it.
            if (GetEntityType() == null)
            {
                issues.Add(new ValidationIssue(this, "Type must be specified", "", BreakLevel.Fatal, "TypeName"));
                return issues.ToArray();
            }
            foreach (QueryParameters parameter in GetQueryParameters())
            {
                // An empty field name and a name that is no member of the type give the same
                // issue; the alias is checked only once the field is known.
                if (string.IsNullOrEmpty(parameter.FieldName) || GetAccessor(parameter.FieldName) == null)
                {
                    issues.Add(new ValidationIssue(this, "Condition field '" + parameter.FieldName + "' is not a field of '" + TypeName + "'", "", BreakLevel.Fatal, "QueryParams"));
                }
                else if (string.IsNullOrEmpty(parameter.Alias))
                {
                    issues.Add(new ValidationIssue(this, "Condition on '" + parameter.FieldName + "' has no input name", "", BreakLevel.Fatal, "QueryParams"));
                }
            }
            return issues.ToArray();
        }

        /// <summary>
        /// The database field name of an entity member; a name that is no member is returned as
        /// given.
        /// </summary>
        protected string GetFieldName(string memberName)
        {
            DataMemberAccessor accessor = GetAccessor(memberName);
            if (accessor == null)
            {
                return memberName;
            }
            ORMFieldAttribute fieldAttribute = ORMFieldAttribute.Of(accessor);
            // A member without an ORMFieldAttribute also keeps its member name.
            return fieldAttribute == null ? memberName : fieldAttribute.GetFieldName(accessor);
        }

        /// <summary>
        /// The converter that stores the member's values, so condition values are written the same
        /// way; null for a name that is no stored member.
        /// </summary>
        protected IORMFieldConverter GetConverterOfField(string memberName)
        {
            DataMemberAccessor accessor = GetAccessor(memberName);
            if (accessor == null)
            {
                return null;
            }
            ORMFieldAttribute fieldAttribute = ORMFieldAttribute.Of(accessor);
            // A member without an ORMFieldAttribute has no converter, and its condition then
            // carries null as converter.
            return fieldAttribute == null ? null : fieldAttribute.GetConverter(accessor);
        }

        /// <summary>
        /// Selects all fields of the entity's table where every condition holds; a condition
        /// whose input is missing compares with null.
        /// </summary>
        protected CompositeSelectStatement GetSelectStatementForCriteria(StepStartData data)
        {
            Type entityType = GetEntityType();
            if (entityType == null)
            {
                // Building a statement without a type throws, unlike InputData and validation,
                // which return without one.
                throw new LoggedException("Type must be specified");
            }

            string tableName = ORMEntityAttribute.Of(entityType).GetTableName(entityType);
            // All columns of the entity's table are selected; the where list starts empty and is
            // filled in condition order.
            CompositeSelectStatement statement = new CompositeSelectStatement(new CompositeSelectStatement.TableDefinition(tableName) { AllFields = true });

            foreach (QueryParameters parameter in GetQueryParameters())
            {
                // A condition without a field name adds no clause, while one with a field but no
                // alias still adds a clause that compares with null.
                if (string.IsNullOrEmpty(parameter.FieldName))
                {
                    continue;
                }
                statement.WhereConditions.WhereConditions.Add(CreateCondition(parameter.FieldName, parameter.MatchCriteria, parameter.Alias, data));
            }

            // Legacy conditions follow the QueryParams ones, in the order 1 to 5.
            AddFieldCondition(statement, field1, field1MatchType, data);
            AddFieldCondition(statement, field2, field2MatchType, data);
            AddFieldCondition(statement, field3, field3MatchType, data);
            AddFieldCondition(statement, field4, field4MatchType, data);
            AddFieldCondition(statement, field5, field5MatchType, data);

            // The folder clause is added only for a present, non-null value, and its column name
            // is used directly, without GetFieldName or a converter.
            if (data.Data.ContainsKey(INPUT_NAME_FOLDER_ID) && data.Data[INPUT_NAME_FOLDER_ID] != null)
            {
                statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition("entity_folder_id", QueryMatchType.Equals, data.Data[INPUT_NAME_FOLDER_ID]));
            }

            return statement;
        }

        private void AddFieldCondition(CompositeSelectStatement statement, string field, QueryMatchType matchType, StepStartData data)
        {
            if (!string.IsNullOrWhiteSpace(field))
            {
                statement.WhereConditions.WhereConditions.Add(CreateCondition(field, matchType, field, data));
            }
        }

        private FieldWhereCondition CreateCondition(string memberName, QueryMatchType matchType, string inputName, StepStartData data)
        {
            // A null input name, or a name absent from the start data, gives a null value rather
            // than an exception.
            object value = inputName != null && data.Data.ContainsKey(inputName) ? data.Data[inputName] : null;
            // The clause names the database field of the member, not the member name itself.
            return new FieldWhereCondition(GetFieldName(memberName), matchType, value)
            {
                FieldConverter = GetConverterOfField(memberName)
            };
        }

        private DataMemberAccessor GetAccessor(string memberName)
        {
            Type entityType = GetEntityType();
            // Null for no type or an empty name, which callers treat as an unknown member.
            if (entityType == null || string.IsNullOrEmpty(memberName))
            {
                return null;
            }
            return DataUtilities.GetDataMemberAccessor(entityType, memberName);
        }

        /// <summary>
        /// The member's type, or object for a name that is no member of the entity type.
        /// </summary>
        private Type GetFieldType(string memberName)
        {
            // Results are cached per member name, unknown names included; for example, a
            // misspelled field keeps typing its input as object until OnTypeChanged replaces the
            // cache.
            return fieldTypes.GetOrAdd(memberName, name =>
            {
                DataMemberAccessor accessor = GetAccessor(name);
                return accessor == null ? typeof(object) : accessor.DataType;
            });
        }
    }
}
