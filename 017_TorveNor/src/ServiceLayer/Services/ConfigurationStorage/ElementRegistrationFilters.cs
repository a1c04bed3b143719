/*
 * Composable filters over element registrations, each usable in two ways. Search filters an
 * in-memory sequence; GetConditions turns the same filter into SQL where conditions for a
 * CompositeSelectStatement. BaseIterationFilter implements Search by calling the subclass's Check
 * on each element. IntersectFilter chains its filters and joins their conditions with AND;
 * UnionFilter runs each filter on the full input, merges the results by ComponentRegistrationId
 * and joins the conditions with OR. The KnownType lists name the concrete subclasses that
 * DataContract serialization must accept.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper.DatabaseDrivers;
using TorveNor.Utilities;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
	#region Base Classes

	#region BaseElementRegistrationFilter
	[DataContract]
	[KnownType(typeof(BaseIterationFilter))]
	[KnownType(typeof(IntersectFilter))]
	[KnownType(typeof(UnionFilter))]
	public abstract class BaseElementRegistrationFilter
	{
        private static readonly Log log = new Log("Configuration Storage");

		public abstract IEnumerable<ElementRegistration> Search(IEnumerable<ElementRegistration> elements);

		public abstract IEnumerable<WhereCondition> GetConditions(CompositeSelectStatement statement);
		
	}
	#endregion

	#region BaseIterationFilter
	[DataContract]
    [KnownType(typeof(ElementTypeFilter))]
    [KnownType(typeof(BehaviorTypeFilter))]
    [KnownType(typeof(SubElementTypeFilter))]
    [KnownType(typeof(NoSubElementTypeFilter))]
    [KnownType(typeof(InputDataTypeFilter))]
    [KnownType(typeof(OutcomesCountFilter))]
    [KnownType(typeof(OutputDataTypeFilter))]
    [KnownType(typeof(ParentFolderFilter))]
    [KnownType(typeof(TextFilter))]
    [KnownType(typeof(ClassNameFilter))]
    [KnownType(typeof(ClassNameIsNullOrEmptyFilter))]
    [KnownType(typeof(InputsFilter))]
    [KnownType(typeof(HasMatrixFilter))]
    [KnownType(typeof(HasSubtotalsOrGroupingsFilter))]
    [KnownType(typeof(ExportedAsServiceFilter))]
    public abstract class BaseIterationFilter : BaseElementRegistrationFilter
    {
        private static readonly Log log = new Log("Configuration Storage");

        /// <summary>
        /// Returns true to keep the element in the Search result.
        /// </summary>
        protected abstract bool Check(ElementRegistration element);
        
        public override IEnumerable<ElementRegistration> Search(IEnumerable<ElementRegistration> elements)
        {
            List<ElementRegistration> output = new List<ElementRegistration>();
            foreach (ElementRegistration current in elements)
            {

                bool pass;
                try
                {
                    // An exception from Check drops that element only: it is logged with the
                    // filter and the element's ComponentRegistrationId, and the search moves on.
                    pass = this.Check(current);
                }
                catch (Exception e)
                {
                    log.Warn(e, string.Format("error running query {0} against element {1}", this, current.ComponentRegistrationId));
                    continue;
                }

                if (pass)
                {
                    output.Add(current);
                }
            }

            // The result is built in full before it is returned, so later filters in an
            // intersection get a finished list rather than a lazy query.
            return output.AsReadOnly();
        }

	}

    [DataContract]
    public class ExportedAsServiceFilter : BaseIterationFilter
    {
        [DataMember]
        public bool IncludeOnlyJsonServices { get; set; } = true;
        public override IEnumerable<WhereCondition> GetConditions(CompositeSelectStatement statement)
        {
            var integrationTypeCondition = new FieldWhereCondition(ORMFieldAttribute.GetFieldNameFromPropertyName("integrationType"), QueryMatchType.DoesNotEqual, IntegrationType.None);
            if (IncludeOnlyJsonServices)
            {
                // With IncludeOnlyJsonServices set, the query needs both a non-None integration
                // type and a serviceDataFormat of All, JSON or RawJson; otherwise only the
                // integration type is tested. As an iterator, this method yields exactly one
                // condition.
                yield return new AndWhereSet(
                    integrationTypeCondition,
                    new FieldInListCondition(ORMFieldAttribute.GetFieldNameFromPropertyName("serviceDataFormat"))
                    {
                        Values = { ServiceDataFormat.All, ServiceDataFormat.JSON, ServiceDataFormat.RawJson }
                    });
            }
            else
                yield return integrationTypeCondition;

        }

        /// <summary>
        /// The in-memory check tests only IntegrationType; the service data format restriction
        /// appears only in GetConditions.
        /// </summary>
        protected override bool Check(ElementRegistration element)
        {
            return element.IntegrationType != IntegrationType.None;
        }
    }
	#endregion

	#region IntersectFilter
	[DataContract]
	public class IntersectFilter : BaseElementRegistrationFilter
	{
                private static readonly Log log = new Log("Configuration Storage");

		private BaseElementRegistrationFilter[] _elementRegistrationFilterList;
		
		/// <summary>
		/// With no arguments, FilterList is an empty array: Search then returns its input unchanged
		/// and GetConditions returns one empty AND set.
		/// </summary>
		public IntersectFilter(params BaseElementRegistrationFilter[] filterList)
		{
			this.FilterList = filterList;
		}

		[DataMember]
		public BaseElementRegistrationFilter[] FilterList
		{
			get { return this._elementRegistrationFilterList; }
			set { this._elementRegistrationFilterList = value; }
		}

		public override IEnumerable<ElementRegistration> Search(IEnumerable<ElementRegistration> elements)
		{
			// Each filter sees only what the previous one kept, so the result holds elements that
			// pass every filter. For example, with filters A then B, B runs only on A's survivors.
			IEnumerable<ElementRegistration> output = elements;
			foreach (BaseElementRegistrationFilter filter in this.FilterList)
			{
				log.Debug("making elementRegistrationFilter " + filter.ToString());
				// A null result from a filter counts as empty, so every later filter, and the
				// final result, is empty too.
				output = filter.Search(output) ?? new ElementRegistration[0];
			}
			return output;
		}

		public override IEnumerable<WhereCondition> GetConditions(CompositeSelectStatement statement)
		{
			AndWhereSet andSet = new AndWhereSet();
			foreach (BaseElementRegistrationFilter filter in _elementRegistrationFilterList)
			{
				andSet.WhereConditions.AddRange(filter.GetConditions(statement) ?? new WhereCondition[0]);
			}
			return new WhereCondition[] { andSet };
		}
	}
	#endregion

	#region UnionFilter
	[DataContract]
	public class UnionFilter : BaseElementRegistrationFilter
	{
		private static readonly Log log = new Log("Configuration Storage");

		private BaseElementRegistrationFilter[] _elementRegistrationFilterList;
		
		public UnionFilter(params BaseElementRegistrationFilter[] filterList)
		{
			this.FilterList = filterList;
		}

		[DataMember]
		public BaseElementRegistrationFilter[] FilterList
		{
			get { return this._elementRegistrationFilterList; }
			set { this._elementRegistrationFilterList = value; }
		}

		public override IEnumerable<ElementRegistration> Search(IEnumerable<ElementRegistration> elements)
		{
			// Keyed by ComponentRegistrationId, so an element matched by several filters appears
			// once, and a later filter's instance replaces an earlier one. The output order
			// follows the dictionary, not the input.
			Dictionary<string, ElementRegistration> output = new Dictionary<string, ElementRegistration>();
			foreach (BaseElementRegistrationFilter filter in this.FilterList)
			{
				log.Debug("making elementRegistrationFilter " + filter.ToString());
				// Every filter gets the full original input, so a lazy input sequence is
				// enumerated once per filter.
				foreach (ElementRegistration element in filter.Search(elements) ?? new ElementRegistration[0])
				{
					output[element.ComponentRegistrationId] = element;
				}
			}

			return output.Values.ToArray();
		}

		public override IEnumerable<WhereCondition> GetConditions(CompositeSelectStatement statement)
		{
			OrWhereSet orSet = new OrWhereSet();
			foreach (BaseElementRegistrationFilter filter in _elementRegistrationFilterList)
			{
				orSet.WhereConditions.AddRange(filter.GetConditions(statement) ?? new WhereCondition[0]);
			}
			return new WhereCondition[] { orSet };
		}
	}
	#endregion

	#endregion

	#region Sql Iteration Filter

	#region ElementTypeFilter
	[DataContract]
	public class ElementTypeFilter : BaseIterationFilter
	{
                private static readonly Log log = new Log("Configuration Storage");

		/// <summary>
		/// The element must carry all of these types; an empty array lets every element pass Check.
		/// </summary>
		private ElementType[] attributes;

		public ElementTypeFilter(params ElementType[] attributes)
		{
			if (attributes == null)
			{
				throw new ArgumentNullException("attributes");
			}
			this.Attributes = attributes;
		}

		[DataMember]
		public ElementType[] Attributes
		{
			get { return this.attributes; }
			set { this.attributes = value; }
		}

        /// <summary>
        /// Not a DataMember, so it is not carried by DataContract serialization; only GetConditions
        /// uses it, and Check ignores it.
        /// </summary>
        public string ExtensionDataType { get; set; }
 
		protected override bool Check(ElementRegistration element)
		{
			foreach (ElementType attribute in this.Attributes)
			{
				// A single missing type rejects the element. For example, Attributes {A, B}
				// against an element that has only A returns false.
				if (!element.ElementAttribute.Contains(attribute))
				{
					return false;
				}
			}

			return true;
		}

		public override IEnumerable<WhereCondition> GetConditions(CompositeSelectStatement statement)
		{
			// An empty attribute list adds no condition, consistent with Check passing every
			// element.
			if (this.Attributes.IsEmpty())
            {
                return new WhereCondition[0];
            }

            AndWhereSet set = new AndWhereSet();
            foreach (ElementType item in this.Attributes)
            {
                // Each ElementType maps to a boolean column on the primary table. The column is
                // made field-safe and must equal true.
                string name = ElementRegistration.GetFieldTypeName(item);
                name = DynamicORM.DatabaseDriver.GetSafeFieldName(statement.PrimaryTable.TableName, name, true, true);
                set.WhereConditions.Add(new FieldWhereCondition(name, QueryMatchType.Equals, true));
            }
            if (!string.IsNullOrEmpty(ExtensionDataType))
            {

                // The inner join to entity_header_data on component_registration_id =
                // entity_header_data.id is added to the passed statement itself, not to the
                // returned conditions, and each call adds one.
                var joins = statement.JoinList;
                var type = CompositeSelectStatement.JoinType.InnerJoin;
                var table1 = new CompositeSelectStatement.TableDefinition("entity_header_data");
                var where = new FieldWhereCondition[] { new FieldWhereCondition(DynamicORM.DatabaseDriver.GetSafeFieldName("element_registration", "component_registration_id", true, true), QueryMatchType.EqualsToOtherField, "entity_header_data.id")};
                joins.Add(new CompositeSelectStatement.JoinDefinition(type, table1, new AndWhereSet(where)));
                
                // The extension type test goes into the same AND set as the element type columns.
                set.WhereConditions.Add(new FieldWhereCondition(DynamicORM.DatabaseDriver.GetSafeFieldName("entity_header_data", "extension_type_name", true, true), QueryMatchType.Equals, ExtensionDataType));
            }

            return new WhereCondition[] { set };
		}
	}
	#endregion

	
	#endregion
}
