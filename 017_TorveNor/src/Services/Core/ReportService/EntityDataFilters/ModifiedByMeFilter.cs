/*
 * Report filter that, when ShowModifiedByMe is on, keeps only rows whose modified_by column equals
 * the current user's account email address. When it is off, or when there is no current table,
 * Apply leaves the statement alone.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Services.Core.ReportService.EntityDataFilters
{
    [Writable]
    public class ModifiedByMeFilter : EntityFilterBase
    {
        private bool showModifiedByMe;

        protected override string OnField
        {
            get { return "modified_by"; }
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            var currentTableName = GetCurrentTableName(statement);
            if (currentTableName == null)
            {
                return;
            }

            if (ShowModifiedByMe)
            {
                // The user is read from UserContextHolder at the time Apply runs. As a result, the
                // same saved filter yields different rows for each user who runs the report.
                var emailAddress = UserContextHolder.GetCurrent().GetAccount().EmailAddress;

                statement.WhereConditions.WhereConditions.Add(
                    new FieldWhereCondition(getFullFieldName(statement, OnField), QueryMatchType.Equals, emailAddress));
            }
        }


        [PropertyClassification(new[] {"Settings"}, "Show modified by me", 1)]
        [WritableValue]
        public bool ShowModifiedByMe
        {
            get { return showModifiedByMe; }
            set
            {
                if (showModifiedByMe != value)
                {
                    showModifiedByMe = value;
                    OnPropertyChanged("ShowModifiedByMe");
                }
            }
        }


        public override void ResetToDefault()
        {
            // This sets the backing field directly, so unlike the setter it raises no change
            // notification.
            showModifiedByMe = false;
        }
    }
}
