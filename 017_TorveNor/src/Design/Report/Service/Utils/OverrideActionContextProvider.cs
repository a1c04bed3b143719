/*
 * Supplies report filter actions when a report overrides its action context: for each data row it
 * yields one entity reference, taking the ID from the report field whose default display name
 * equals the report's ID field setting and the type from the report's action context type.
 * GetEntities and GetKeyFields share one cached column name, which either can resolve first. Both
 * return empty arrays when the override is off or either setting is blank. Report must be set
 * before either is called.
 */
using System;
using System.Linq;
using TorveNor;
using TorveNor.Design.Report.Service;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Report.Service.Utils
{
    public class OverrideActionContextProvider : IReportFilterActionProvider
    {
        /// <summary>
        /// Stays null until a field matches, so the field lookup repeats on each call until then.
        /// </summary>
        string actionContextIdField = null;

        public string ID
        {
            get { return "Override Action Context Provider"; }
            set { }
        }

        public string Name
        {
            get { return "Override Action Context Provider"; }
            set { }
        }

        public ReportDefinition Report
        {
            get;
            set;
        }

        public bool IsRuntimeEditable
        {
            get { return false; }
            set { }
        }

        public bool IsSharingValue
        {
            get { return false; }
            private set { }
        }

        public EntityReportAction[] GetEntities(System.Data.DataRow data)
        {
            if (Report.OverrideActionContext && !string.IsNullOrEmpty(Report.ActionContextType) && !string.IsNullOrEmpty(Report.ActionContextIDField))
            {
                if(actionContextIdField == null)
                {
                    var field = Report.GetReportFields().FirstOrDefault(rf => rf.DefaultDisplayName.Equals(Report.ActionContextIDField));
                    if(field != null)
                    {
                        actionContextIdField = field.Name;
                    }
                }
                // With no matching field, return no action rather than index the row with a null
                // column name.
                if (actionContextIdField == null)
                {
                    return new EntityReportAction[] { };
                }
                // A DBNull cell gives an empty ID, because only a null value makes the ?. yield
                // null.
                return new EntityReportAction[] { new EntityReportAction() { EntityID = data[actionContextIdField]?.ToString(), EntityTypeName = Report.ActionContextType } };
            }
            return new EntityReportAction[] { };
        }

        public string[] GetKeyFields()
        {
            if (Report.OverrideActionContext && !string.IsNullOrEmpty(Report.ActionContextType) && !string.IsNullOrEmpty(Report.ActionContextIDField))
            {
                if (actionContextIdField == null)
                {
                    var field = Report.GetReportFields().FirstOrDefault(rf => rf.DefaultDisplayName.Equals(Report.ActionContextIDField));
                    if (field != null)
                    {
                        actionContextIdField = field.Name;
                    }
                }
                // Unlike GetEntities, this returns a one-element array holding null when no field
                // matches.
                return new string[] {actionContextIdField};
            }
            return new string[] { };
        }
    }
}
