/*
 * Holds the editable data behind the service catalog item forms, in three variants: an item backed
 * by a flow, by one report, or by a report folder. Attribute arguments give each property a
 * category title, a position, an editor, and whether it is hidden always or by another property's
 * value. Most setters store the value and then raise the inherited OnPropertyChanged with the
 * property's name. Each variant implements GetValidationIssues, returning fatal issues keyed to
 * the property that needs a selection. An action type and a serializable key/value pair type
 * complete the file.
 */
namespace TorveNor.ServiceLayer.Services.ServiceCatalog
{
    using System.Collections.Generic;
    using System.Runtime.Serialization;
    using TorveNor.Design.Properties;
    using TorveNor.Design.Properties.Attributes;
    using TorveNor.Design.Form.FormHost;
    using TorveNor.ServiceLayer.Actions;
    using TorveNor.ServiceLayer.Actions.Handlers;
    using TorveNor.ServiceLayer.Services.ConfigurationStorage;
    using TorveNor.ServiceLayer.Utilities;

    /// <summary>
    /// The three CategoryClassification indices 0 to 2 carry the same titles that the
    /// PropertyClassification attributes below use. Every property's category must match one of
    /// these strings exactly, including case and spacing.
    /// </summary>
    [ValidationRules]
    [CategoryClassification(0, "Service Catalog Item Information")]
    [CategoryClassification(1, "Flow Item Information")]
    [CategoryClassification(2, "Service Information")]
    public class EditFlowCatalogItemData: AbstractEditCatalogItemData, IValidationSource
    {
        /// <summary>
        /// Set only by the constructor or by FolderID. Neither path raises a change notification.
        /// </summary>
        private string folderID;
        private double serviceCost;
        private bool isCostAproximate;
        private bool canSuggestToUser;
        /// <summary>
        /// Both service-information defaults apply until a setter runs. ChargeModel starts at
        /// NoCost and expectedDaysToComplete starts at -1; nothing in this class reads or checks
        /// either value.
        /// </summary>
        private ChargeModel chargeModel = ChargeModel.NoCost;
        private int expectedDaysToComplete = -1;
        private string flowID;
        private string serviceCatalogItemName;
        private string serviceCatalogDescription;
        private int catalogItemOrder;
        /// <summary>
        /// Defaults to false, so a new instance starts in select-an-existing-flow mode. In that
        /// mode GetValidationIssues checks FlowID and ignores FlowName and ContainingFolderId.
        /// </summary>
        private bool createFlow;
        /// <summary>
        /// Stays null until FlowName is assigned or the first ServiceCatalogItemName assignment
        /// copies the name into it.
        /// </summary>
        private string flowName;
        private string containingFolderID;
        private PublishFormHostEnum publishFormHostType;
        private bool canRunOffline;

        /// <summary>
        /// Leaves folderID null; the other constructor is the only one that sets it at
        /// construction.
        /// </summary>
        public EditFlowCatalogItemData()
        {
        }

        public EditFlowCatalogItemData(string folderID)
        {
            this.folderID = folderID;
        }

        [PropertyHidden]
        public string FolderID
        {
            get { return this.folderID; }
            set { this.folderID = value; }
        }

        [PropertyHidden]
        public string ItemID { get; set; }

        [PropertyClassification(new string[] {"Service Catalog Item Information"}, "Order", 4)]
        public int CatalogItemOrder
        {
            get { return this.catalogItemOrder; }
            // Unlike most setters here, this one raises no OnPropertyChanged, so a bound form is
            // not told when the order changes.
            set
            {
                this.catalogItemOrder = value;

            }
        }

        [PropertyClassification(new string[] { "Service Catalog Item Information" }, "Name", 0)]
        [RequiredProperty("Catalog Item Name is required")]
        public string ServiceCatalogItemName
        {
            get { return this.serviceCatalogItemName; }
            // Copies the catalog name into flowName only while flowName is still null. For
            // example, setting the name to "Laptop request" first also makes FlowName "Laptop
            // request"; a later name of "Desk request" leaves FlowName unchanged. If FlowName was
            // already set, even to an empty string, nothing is copied.
            set {
                this.serviceCatalogItemName = value;
                if (this.flowName == null)
                {
                    this.flowName = this.serviceCatalogItemName;
                }

                // Both notifications fire on every assignment, so anything bound to FlowName is
                // refreshed even when the copy above did not happen.
                OnPropertyChanged("ServiceCatalogItemName");
                OnPropertyChanged("FlowName");
            }
        }

        [PropertyClassification(new string[] { "Service Catalog Item Information" }, "Description", 1)]
        [RichTextInputEditor]
        public string ServiceCatalogDescription
        {
            get { return this.serviceCatalogDescription; }
            set
            {
                this.serviceCatalogDescription = value;
                OnPropertyChanged("ServiceCatalogDescription");
            }
        }

        [PropertyClassification(new string[] { "Flow Item Information" }, "Create Flow", 0)]
        [PropertyHiddenByValue("IsEdit", false)]
        public bool CreateFlow
        {
            get { return this.createFlow; }
            set {
                this.createFlow = value;
                OnPropertyChanged("CreateFlow");
            }
        }

        [PropertyClassification(new string[] { "Flow Item Information" }, "Select Flow", 1)]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Flow }, null, false, PickerActions.Pick | PickerActions.Edit)]
        [PropertyHiddenByValue("CreateFlow", false)]
        public string FlowID
        {
            get { return this.flowID; }
            set
            {
                this.flowID = value;
                OnPropertyChanged("FlowID");
            }
        }

        [PropertyClassification(new string[] { "Flow Item Information" }, "Flow Name", 2)]
        [PropertyHiddenByValue("CreateFlow", true)]
        public string FlowName
        {
            get { return this.flowName; }
            set {
                this.flowName = value;
                OnPropertyChanged("FlowName");
            }
        }

        /// <summary>
        /// A plain auto-property with no change notification. Its value still drives CreateFlow's
        /// visibility through PropertyHiddenByValue, but assigning it raises no OnPropertyChanged.
        /// </summary>
        [ExcludeInDescription]
        [PropertyHidden]
        public bool IsEdit { get; set; }

        [PropertyClassification(new string[] { "Flow Item Information" }, "Flow Folder", 3)]
        [PropertyHiddenByValue("CreateFlow", true)]
        [FolderPickerEditor]
        public string ContainingFolderId
        {
            get { return this.containingFolderID; }
            set
            {
                this.containingFolderID = value;
                OnPropertyChanged("ContainingFolderId");
            }
        }

        [PropertyClassification(new string[] { "Flow Item Information" }, "Show Form In", 4)]
        public PublishFormHostEnum PublishFormHostType
        {
            get { return this.publishFormHostType; }
            set
            {
                this.publishFormHostType = value;
                OnPropertyChanged("PublishFormHostType");
            }
        }

        [PropertyClassification(new string[] { "Service Catalog Item Information" }, "Can Suggest To User", 2)]
        public bool CanSuggestToUser
        {
            get { return this.canSuggestToUser; }
            set { this.canSuggestToUser = value; 
                this.OnPropertyChanged("CanSuggestToUser");
            }
        }

        [PropertyClassification(new string[] { "Flow Item Information" }, "Can Run Offline", 5)]
        public bool CanRunOffline
        {
            get { return this.canRunOffline; }
            set
            {
                this.canRunOffline = value;
                OnPropertyChanged("CanRunOffline");
            }
        }

        /// <summary>
        /// All four Service Information properties are marked PropertyHidden while still carrying a
        /// category and position. Their setters raise notifications as usual.
        /// </summary>
        [PropertyHidden]
        [PropertyClassification(new string[] { "Service Information" }, "Service Cost", 0)]
        public double ServiceCost
        {
            get { return this.serviceCost; }
            set
            {
                this.serviceCost = value;
                OnPropertyChanged("ServiceCost");
            }
        }

        [PropertyHidden]
        [PropertyClassification(new string[] { "Service Information" }, "Is Cost Approximate ", 1)]
        public bool IsCostAproximate
        {
            get { return this.isCostAproximate; }
            set
            {
                this.isCostAproximate = value;
                OnPropertyChanged("IsCostAproximate");
            }
        }

        [PropertyHidden]
        [PropertyClassification(new string[] { "Service Information" }, "Charge Model", 2)]
        public ChargeModel ChargeModel
        {
            get { return this.chargeModel; }
            set
            {
                this.chargeModel = value;
                OnPropertyChanged("ChargeModel");
            }
        }

        [PropertyHidden]
        [PropertyClassification(new string[] { "Service Information" }, "Days to Complete", 3)]
        public int ExpectedDaysToComplete
        {
            get { return this.expectedDaysToComplete; }
            set
            {
                this.expectedDaysToComplete = value;
                OnPropertyChanged("ExpectedDaysToComplete");
            }
        }

        /// <summary>
        /// Runs three independent checks, so one call can report several problems at once. For
        /// example, CreateFlow true with FlowName null and ContainingFolderId "" yields two issues
        /// and never checks FlowID. CreateFlow false with FlowID null yields only the FlowID issue.
        /// The catalog name is not checked here; it carries a RequiredProperty attribute instead.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> validationIssues = new List<ValidationIssue>();
            if (!this.CreateFlow && string.IsNullOrEmpty(this.FlowID))
            {
                // The final argument names the property the issue belongs to, and it must match
                // the property name exactly. Every issue in this file uses BreakLevel.Fatal.
                validationIssues.Add(new ValidationIssue(this, "Flow selection is required", null, BreakLevel.Fatal, "FlowID"));
            }
            if (this.CreateFlow && string.IsNullOrEmpty(this.FlowName))
            {
                validationIssues.Add(new ValidationIssue(this, "Flow name is required", null, BreakLevel.Fatal, "FlowName"));
            }
            if (this.CreateFlow && string.IsNullOrEmpty(this.ContainingFolderId))
            {
                validationIssues.Add(new ValidationIssue(this, "Containing folder must be selected", null, BreakLevel.Fatal, "ContainingFolderId"));
            }
            // Returns an empty array, not null, when every check passes.
            return validationIssues.ToArray();            
        }
    }

    /// <summary>
    /// Shares the catalog-item and service-information properties of the flow variant but replaces
    /// the flow fields with a single report picker. There is no CreateFlow switch and no
    /// conditional visibility.
    /// </summary>
    [ValidationRules]
    [CategoryClassification(0, "Service Catalog Item Information")]
    [CategoryClassification(1, "Report Item Information")]
    [CategoryClassification(2, "Service Information")]
    public class EditReportCatalogItemData : AbstractEditCatalogItemData, IValidationSource
    {
        private string folderID;
        private double serviceCost;
        private bool isCostAproximate;
        private bool canSuggestToUser;
        private ChargeModel chargeModel = ChargeModel.NoCost;
        private int expectedDaysToComplete = -1;
        private string reportID;
        private string serviceCatalogItemName;
        private string serviceCatalogDescription;
        private int catalogItemOrder;

        public EditReportCatalogItemData()
        {
        }

        /// <summary>
        /// Same pattern as the flow variant; the parameterless constructor leaves folderID null.
        /// </summary>
        public EditReportCatalogItemData(string folderID)
        {
            this.folderID = folderID;
        }

        /// <summary>
        /// No change notification, matching the flow variant's FolderID.
        /// </summary>
        [PropertyHidden]
        public string FolderID
        {
            get { return this.folderID; }
            set
            {
                this.folderID = value;
            }
        }

        [PropertyHidden]
        public string ItemID { get; set; }

        [PropertyClassification(new string[] { "Service Catalog Item Information" }, "Order", 4)]
        public int CatalogItemOrder
        {
            get { return this.catalogItemOrder; }
            // Like the flow variant, this setter raises no change notification.
            set
            {
                this.catalogItemOrder = value;

            }
        }

        [PropertyClassification(new string[] { "Service Catalog Item Information" }, "Name", 0)]
        [RequiredProperty("Catalog Item Name is required")]
        public string ServiceCatalogItemName
        {
            get { return this.serviceCatalogItemName; }
            // Unlike the flow variant, this setter copies nothing into another field and raises
            // only its own notification.
            set
            {
                this.serviceCatalogItemName = value;
                OnPropertyChanged("ServiceCatalogItemName");
            }
        }

        [PropertyClassification(new string[] { "Service Catalog Item Information" }, "Description", 1)]
        [RichTextInputEditor]
        public string ServiceCatalogDescription
        {
            get { return this.serviceCatalogDescription; }
            set
            {
                this.serviceCatalogDescription = value;
                OnPropertyChanged("ServiceCatalogDescription");
            }
        }

        [PropertyClassification(new string[] { "Report Item Information" }, "Select Report", 1)]
        [ElementRegistrationPickerEditor(new ElementType[] { ElementType.Report }, null, false, PickerActions.Pick)]
        public string ReportID
        {
            get { return this.reportID; }
            set
            {
                this.reportID = value;
                OnPropertyChanged("ReportID");
            }
        }

        /// <summary>
        /// Stored only; no other member of this class reads it.
        /// </summary>
        [ExcludeInDescription]
        [PropertyHidden]
        public bool IsEdit { get; set; }


        [PropertyClassification(new string[] { "Service Catalog Item Information" }, "Can Suggest To User", 2)]
        public bool CanSuggestToUser
        {
            get { return this.canSuggestToUser; }
            set
            {
                this.canSuggestToUser = value;
                this.OnPropertyChanged("CanSuggestToUser");
            }
        }

        [PropertyHidden]
        [PropertyClassification(new string[] { "Service Information" }, "Service Cost", 0)]
        public double ServiceCost
        {
            get { return this.serviceCost; }
            set
            {
                this.serviceCost = value;
                OnPropertyChanged("ServiceCost");
            }
        }

        [PropertyHidden]
        [PropertyClassification(new string[] { "Service Information" }, "Is Cost Approximate ", 1)]
        public bool IsCostAproximate
        {
            get { return this.isCostAproximate; }
            set
            {
                this.isCostAproximate = value;
                OnPropertyChanged("IsCostAproximate");
            }
        }

        [PropertyHidden]
        [PropertyClassification(new string[] { "Service Information" }, "Charge Model", 2)]
        public ChargeModel ChargeModel
        {
            get { return this.chargeModel; }
            set
            {
                this.chargeModel = value;
                OnPropertyChanged("ChargeModel");
            }
        }

        [PropertyHidden]
        [PropertyClassification(new string[] { "Service Information" }, "Days to Complete", 3)]
        public int ExpectedDaysToComplete
        {
            get { return this.expectedDaysToComplete; }
            set
            {
                this.expectedDaysToComplete = value;
                OnPropertyChanged("ExpectedDaysToComplete");
            }
        }

        /// <summary>
        /// A null or empty ReportID yields exactly one fatal issue; otherwise the result is an
        /// empty array.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> validationIssues = new List<ValidationIssue>();
            if (string.IsNullOrEmpty(this.ReportID))
            {
                validationIssues.Add(new ValidationIssue(this, "Report selection is required", null, BreakLevel.Fatal, "ReportID"));
            }
            return validationIssues.ToArray();
        }
    }

    /// <summary>
    /// Same shape as the report variant, except that the item points at a folder chosen through a
    /// folder picker instead of a single report.
    /// </summary>
    [ValidationRules]
    [CategoryClassification(0, "Service Catalog Item Information")]
    [CategoryClassification(1, "Report Item Information")]
    [CategoryClassification(2, "Service Information")]
    public class EditReportFromFolderCatalogItemData : AbstractEditCatalogItemData, IValidationSource
    {
        private string folderID;
        private double serviceCost;
        private bool isCostAproximate;
        private bool canSuggestToUser;
        private ChargeModel chargeModel = ChargeModel.NoCost;
        private int expectedDaysToComplete = -1;
        private string reportFolderID;
        private string serviceCatalogItemName;
        private string serviceCatalogDescription;
        private int catalogItemOrder;

        public EditReportFromFolderCatalogItemData()
        {
        }

        public EditReportFromFolderCatalogItemData(string folderID)
        {
            this.folderID = folderID;
        }

        [PropertyHidden]
        public string FolderID
        {
            get { return this.folderID; }
            set
            {
                this.folderID = value;
            }
        }

        [PropertyHidden]
        public string ItemID { get; set; }

        [PropertyClassification(new string[] { "Service Catalog Item Information" }, "Order", 4)]
        public int CatalogItemOrder
        {
            get { return this.catalogItemOrder; }
            // Also raises no change notification.
            set
            {
                this.catalogItemOrder = value;
            }
        }

        [PropertyClassification(new string[] { "Service Catalog Item Information" }, "Name", 0)]
        [RequiredProperty("Catalog Item Name is required")]
        public string ServiceCatalogItemName
        {
            get { return this.serviceCatalogItemName; }
            set
            {
                this.serviceCatalogItemName = value;
                OnPropertyChanged("ServiceCatalogItemName");
            }
        }

        [PropertyClassification(new string[] { "Service Catalog Item Information" }, "Description", 1)]
        [RichTextInputEditor]
        public string ServiceCatalogDescription
        {
            get { return this.serviceCatalogDescription; }
            set
            {
                this.serviceCatalogDescription = value;
                OnPropertyChanged("ServiceCatalogDescription");
            }
        }

        [PropertyClassification(new string[] { "Report Item Information" }, "Select Folder", 1)]
        [FolderPickerEditor]
        public string ReportFolderID
        {
            get { return this.reportFolderID; }
            set
            {
                this.reportFolderID = value;
                OnPropertyChanged("ReportFolderID");
            }
        }

        /// <summary>
        /// Stored only; no other member of this class reads it.
        /// </summary>
        [ExcludeInDescription]
        [PropertyHidden]
        public bool IsEdit { get; set; }


        [PropertyClassification(new string[] { "Service Catalog Item Information" }, "Can Suggest To User", 2)]
        public bool CanSuggestToUser
        {
            get { return this.canSuggestToUser; }
            set
            {
                this.canSuggestToUser = value;
                this.OnPropertyChanged("CanSuggestToUser");
            }
        }

        [PropertyHidden]
        [PropertyClassification(new string[] { "Service Information" }, "Service Cost", 0)]
        public double ServiceCost
        {
            get { return this.serviceCost; }
            set
            {
                this.serviceCost = value;
                OnPropertyChanged("ServiceCost");
            }
        }

        [PropertyHidden]
        [PropertyClassification(new string[] { "Service Information" }, "Is Cost Approximate ", 1)]
        public bool IsCostAproximate
        {
            get { return this.isCostAproximate; }
            set
            {
                this.isCostAproximate = value;
                OnPropertyChanged("IsCostAproximate");
            }
        }

        [PropertyHidden]
        [PropertyClassification(new string[] { "Service Information" }, "Charge Model", 2)]
        public ChargeModel ChargeModel
        {
            get { return this.chargeModel; }
            set
            {
                this.chargeModel = value;
                OnPropertyChanged("ChargeModel");
            }
        }

        [PropertyHidden]
        [PropertyClassification(new string[] { "Service Information" }, "Days to Complete", 3)]
        public int ExpectedDaysToComplete
        {
            get { return this.expectedDaysToComplete; }
            set
            {
                this.expectedDaysToComplete = value;
                OnPropertyChanged("ExpectedDaysToComplete");
            }
        }

        /// <summary>
        /// A null or empty ReportFolderID yields exactly one fatal issue keyed to ReportFolderID;
        /// otherwise the result is an empty array.
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> validationIssues = new List<ValidationIssue>();
            if (string.IsNullOrEmpty(this.ReportFolderID))
            {
                validationIssues.Add(new ValidationIssue(this, "Folder selection is required", null, BreakLevel.Fatal, "ReportFolderID"));
            }
            return validationIssues.ToArray();
        }
    }

    /// <summary>
    /// Passes a display name, a description and null to the BaseActionType constructor. It then
    /// sets SilverLightActionHandler to the name that GetDefaultTypeAssemblyQualifiedName builds
    /// from "CreateServiceCatalogFlowItemHandler". Renaming that handler string would point the
    /// action at a different type name.
    /// </summary>
    [DataContract]
    public sealed class CreateServiceCatalogFlowItemAction : BaseActionType
    {
        public CreateServiceCatalogFlowItemAction()
            : base("Create Service Catalog Flow", "Creates a service catalog item with the flow", null) 
        {
            this.SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("CreateServiceCatalogFlowItemHandler");
        }
    }

    /// <summary>
    /// A DataContract type whose only serialized members are the two DataMember strings Key and
    /// Value. It has a public parameterless constructor, and neither property is checked for null
    /// or empty.
    /// </summary>
    [DataContract]
    public class ReorderItemKeyValuePair
    {
        [DataMember]
        public string Key { get; set; }
        [DataMember]
        public string Value { get; set; }

        public ReorderItemKeyValuePair()
        {
        }
    }
}
