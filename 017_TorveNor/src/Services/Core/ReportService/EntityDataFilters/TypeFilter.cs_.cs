/*
 * Report filter over EntityHeaderData that keeps only rows of the selected entity types.
 * EntityTypes supplies the choices: the sorted names of all concrete public AbstractEntity
 * subclasses. Apply turns the Types selection into one OR group of equality conditions on
 * entity_type_short_name. A null or empty selection adds no condition.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Data;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Services.Core.ReportService.EntityDataFilters
{
    [Writable]
    public class TypeFilter : BaseORMReportFilter<EntityHeaderData>
    {
        #region Fields

        /// <summary>
        /// The type scan is redone on every read, and IsEmptyListValues reads this property again.
        /// </summary>
        [PropertyHidden]
        protected string[] EntityTypes
        {
            get
            {
                List<string> list = new List<string>();
                foreach (Type t in Utilities.TypeUtilities.FindAllPublicTypes(typeof(ServiceLayer.AbstractEntity), true).Where(t => !t.IsAbstract))
                {
                    list.Add(t.Name);
                }
                list.Sort();
                return list.ToArray();
            }
        }

        /// <summary>
        /// Starts empty, so a new filter restricts nothing.
        /// </summary>
        private string[] types = new string[0];

        #endregion

        #region Properties

        [PropertyHidden]
        protected bool IsEmptyListValues => EntityTypes.Count() == 0;

        [PropertyClassification(new string[] { "Settings" }, "Type", 0)]
        [StringList("EntityTypes")]
        [PropertyHiddenByValue("IsEmptyListValues", true, true)]
        [WritableValue]
        public string[] Types
        {
            get
            {
                return this.types;
            }
            set
            {
                this.types = value;
                this.OnPropertyChanged("Types");
            }
        }

        #endregion

        /// <summary>
        /// Selecting "A" and "B" adds one OR set holding TableName.entity_type_short_name = "A" and
        /// = "B" to the statement's conditions.
        /// </summary>
        public override void Apply(CompositeSelectStatement statement)
        {
            string tableField = string.Format("{0}.{1}", TableName, "entity_type_short_name");
            if (Types != null)
            {
                OrWhereSet typeOrCriteria = new OrWhereSet();
                foreach (string typesValue in Types)
                {
                    typeOrCriteria.WhereConditions.Add(new FieldWhereCondition(tableField, QueryMatchType.Equals, typesValue));
                }
                // An empty OR set is not added, so an empty selection leaves the statement
                // unchanged.
                if (typeOrCriteria.WhereConditions.Count > 0)
                {
                    statement.WhereConditions.WhereConditions.Add(typeOrCriteria);
                }
            }
        }
    }
}
