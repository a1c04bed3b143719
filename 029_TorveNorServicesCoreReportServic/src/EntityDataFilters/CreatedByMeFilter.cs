/*
 * Limits report rows to those whose created_by column equals the signed-in account's email
 * address, as long as ShowCreatedByMe is on, which is the default.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Report.Service.Filters;
using TorveNor.ServiceLayer.Utilities;
using System;

namespace TorveNor.Services.Core.ReportService.EntityDataFilters
{
    [Writable()]
    public class CreatedByMeFilter : EntityFilterBase
    {
        bool showCreatedByMe = true;

        protected override string OnField
        {
            get { return "created_by"; }
        }

        [WritableValue()]
        [PropertyClassification(new string[] { "Settings" }, "Show created by me", 1)]
        public bool ShowCreatedByMe
        {
            get { return showCreatedByMe; }
            set 
            {
                // Raises the change notice only when the value actually changes.
                if (!(showCreatedByMe == value))
                {
                    showCreatedByMe = value;
                    this.OnPropertyChanged("ShowCreatedByMe");
                }
            }
        }

        public override void Apply(CompositeSelectStatement statement)
        {
            if (GetCurrentTableName(statement) == null)
                return;

            if (ShowCreatedByMe)
            {
                // The email is read from the current user context at Apply time, so the same saved
                // filter gives each user different rows. For rows to match, created_by must hold
                // email addresses. Turning the setting off adds no condition at all.
                String emailAddress = UserContextHolder.GetCurrent().GetAccount().EmailAddress;
                statement.WhereConditions.WhereConditions.Add(new FieldWhereCondition(getFullFieldName(statement, OnField), QueryMatchType.Equals, emailAddress));
            }
        }
    }
}
