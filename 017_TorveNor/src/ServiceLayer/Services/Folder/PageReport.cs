/*
 * Links a folder entry to one registered report element by its id and keeps an order value for it,
 * and the ORM and data-contract attributes mark which fields are persisted and exported. Before
 * each save, BeforeSave marks the entity hidden and builds its display name from the referenced
 * element registration. The only action offered is an edit dialog, and its callback stores this
 * instance with DynamicORM.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.validation.Rules;
using System.Net.Mime;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Folder
{
    [DataContract]
    [ORMEntity]
    [Exportable]
    [Writable]
    public class PageReport : AbstractFolderEntity
    {
        /// <summary>
        /// Primary key of the stored record, exposed through PageReportId but hidden from the
        /// property view.
        /// </summary>
        [WritableValue]
        [ORMPrimaryKeyField]
        private string pageReportId;
        [DataMember]
        [PropertyHidden]
        public string PageReportId
        {
            get => pageReportId;
            set => pageReportId = value;
        }

        [PropertyHidden]
        public override string EntityName
        {
            get => base.EntityName;
            set => base.EntityName = value;
        }

        [PropertyHidden]
        public override string EntityDescription
        {
            get => base.EntityDescription;
            set => base.EntityDescription = value;
        }
        [WritableValue]
        [ORMField]
        private string reportId;

        [EmptyStringRule]
        [PropertyClassification(new string[]
        {
            "Page Report Info"
        }, 0)]
        [ElementRegistrationPickerEditor(new ElementType[]
        {
            ElementType.Report
        })]
        public string ReportId
        {
            get
            {
                return this.reportId;
            }
            set
            {
                this.reportId = value;
            }
        }

        /// <summary>
        /// Persisted under the column name report_order, and every new instance starts at 1.
        /// </summary>
        [WritableValue]
        [ORMField("report_order", OldNameWasDefault = true)]
        private int order = 1;
        [PropertyClassification(new string[]
        {
                "Page Report Info"
        }, 1)]
        public int Order
        {
            get
            {
                return this.order;
            }
            set
            {
                this.order = value;
            }
        }


        public override void BeforeSave()
        {
            base.BeforeSave();
            // Runs on every save, so any earlier visible setting is overwritten.
            this.Hidden = true;

            // When no report is chosen, EntityName keeps whatever value it already had.
            if (reportId != null)
            {
                ElementRegistration reportRegistration = new ORM<ElementRegistration>().Fetch(ReportId, false, false);
                if (reportRegistration != null)
                {
                    // For example, a registration named Sales gives the name "Page Report: Sales".
                    this.EntityName = "Page Report: " + reportRegistration.EntityName;
                }
                else
                {
                    // Covers an id that matches no registration, such as one whose report has
                    // since been removed.
                    this.EntityName = "Page Report";
                }
            }
        }

        /// <summary>
        /// Ignores both userContext and types and returns a one-element array holding the edit
        /// action.
        /// </summary>
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            return new System.Collections.Generic.List<BaseActionType>
            {
                new EditObjectAction(typeof(PageReport), "Edit Page Report", "", "Page Report", this, (SetValueDelegate)null, SetPageReport)
                {
                    OkActionName = "SAVE",
                    CancelActionName = null
                }

            }.ToArray();
        }

        /// <summary>
        /// Ignores both arguments and persists this instance, so the edited values reach storage
        /// only through this call.
        /// </summary>
        private void SetPageReport(AbstractUserContext usercontext, object obj)
        {
            DynamicORM orm = new DynamicORM();
            orm.Store(this);
        }
    }
}
