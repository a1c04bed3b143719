/*
 * Filter that restricts entity header rows to the chosen entity types by matching short names
 * against the entity_type_short_name column. The choices are the concrete public types derived
 * from AbstractEntity, listed by short name in sorted order.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.ServiceLayer;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.ORMapper;

namespace TorveNor.Services.Core.ReportService.EntityDataFilters
{
    [Writable]
    public class TypeFilter : BaseORMReportFilter<EntityHeaderData>
    {
        /// <summary>
        /// Starts as an empty array rather than null, so Apply adds no condition until types are
        /// chosen.
        /// </summary>
        private string[] types = new string[0];

        [PropertyClassification(new string[] { "Settings" }, "Type", 0)]
        [StringList("EntityTypes")]
        [WritableValue]
        [PropertyHiddenByValue("IsEmptyListValues", true, true)]
        public string[] Types
        {
            get => this.types;
            set
            {
                // Raises the change notification on every set, even when the value is unchanged.
                this.types = value;
                this.OnPropertyChanged("Types");
            }
        }

        [PropertyHidden]
        protected string[] EntityTypes
        {
            get
            {
                List<string> typeNames = new List<string>();
                // Abstract types are excluded and only each type's Name is kept, so two types with
                // the same name in different namespaces appear twice.
                Type[] allPublicTypes = TypeUtilities.FindAllPublicTypes(typeof(AbstractEntity), true);
                foreach (Type type in ((IEnumerable<Type>)allPublicTypes).Where<Type>((Func<Type, bool>)(t => !t.IsAbstract)))
                    typeNames.Add(type.Name);
                typeNames.Sort();
                string[] sortedTypeNames = typeNames.ToArray();
                return sortedTypeNames;
            }
        }

        [PropertyHidden]
        protected bool IsEmptyListValues
        {
            get => EntityTypes.Count() == 0;
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            // There is no current-table check here; the column is qualified with the TableName
            // inherited from the base class.
            string fullFieldName = string.Format("{0}.{1}", (object)TableName, (object)"entity_type_short_name");
            string[] types = this.Types;
            if (types != null)
            {
                OrWhereSet orWhereSet = new OrWhereSet();
                // Each chosen type adds one equality to an OR set; an empty array leaves the set
                // empty, and it is not added.
                foreach (string typeName in types)
                    orWhereSet.WhereConditions.Add(new FieldWhereCondition(fullFieldName, QueryMatchType.Equals, typeName));
                if (orWhereSet.WhereConditions.Count != 0)
                    statement.WhereConditions.WhereConditions.Add(orWhereSet);
            }
        }
    }
}
