/*
 * Filter that, when ShowModifiedByMe is on, limits entity rows to those whose modified_by column
 * equals the current user's account email address; when it is off, the filter adds nothing.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;

namespace TorveNor.Services.Core.ReportService.EntityDataFilters
{
    [Writable]
    public class ModifiedByMeFilter : EntityFilterBase
    {
        private bool showModifiedByMe = false;

        [PropertyClassification(new string[] { "Settings" }, "Show modified by me", 1)]
        [WritableValue]
        public bool ShowModifiedByMe
        {
            get { return this.showModifiedByMe; }
            set
            {
                // An unchanged value returns early, so no property-changed notification is raised.
                if (this.showModifiedByMe == value)
                    return;
                this.showModifiedByMe = value;
                this.OnPropertyChanged("ShowModifiedByMe");
            }
        }

        protected override string OnField
        {
            get => "modified_by";
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            if (this.GetCurrentTableName(statement) == null)
                return;
            if (this.ShowModifiedByMe)
            {
                // The current user is read each time Apply runs, so the same saved filter yields
                // different rows for different users.
                string emailAddress = UserContextHolder.GetCurrent().GetAccount().EmailAddress;
                statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(this.getFullFieldName(statement, this.OnField), QueryMatchType.Equals, emailAddress));
            }
        }
    }
}
