/*
 * Base for ORM report filters that match one text against several fields without regard to letter
 * case. Apply adds one group in which every field that the subclass lists in OnFields must contain
 * Text.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.Service.ORMFilters;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities;
using System.Web;
namespace TorveNor.Design.Report.Service.Filters
{
    [Writable()]
    public abstract class WhereTextReportElement<T> : BaseORMReportFilter<T>
        where T : BaseORMEntity
    {
        public override void Apply(CompositeSelectStatement statement)
        {
            // When OnFields is null, no condition is added.
            if (this.OnFields != null)
            {

                // The conditions are ANDed, so a row passes only if every field contains the text.
                // With fields Name and City and Text "os", both must contain "os".
                AndWhereSet whereSet = new AndWhereSet();
                foreach (string field in this.OnFields)
                {
                     whereSet.WhereConditions.Add(new FieldWhereCondition(field, QueryMatchType.ContainsWithoutCase, this.Text));
                }

                statement.WhereConditions.WhereConditions.Add(whereSet);
            }
        }

        [PropertyHidden]
        protected abstract string[] OnFields { get; }

        /// <summary>
        /// Starts as an empty string rather than null.
        /// </summary>
        string text = string.Empty;
        [WritableValue]
        [PropertyClassification(new string[] { "Settings" }, 0)]
        public virtual string Text
        {
            get
            {
                return this.text;
            }
            set
            {
                // The change event is raised only when the value actually changes.
                if (this.text != value)
                {
                    this.text = value;
                    OnPropertyChanged("Text");
                }
            }
        }


    }

}
