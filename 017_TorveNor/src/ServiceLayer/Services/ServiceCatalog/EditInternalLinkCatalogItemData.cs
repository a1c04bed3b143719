/*
 * Holds the editable fields of a catalog item that opens a page, for the property editor to show
 * and validate. Name, description, order and the suggestion flag sit in the first category,
 * FolderID and PageName in the page category, and the cost fields are hidden. GetValidationIssues
 * checks the page target, while the name's requirement comes from its attribute.
 */
namespace TorveNor.ServiceLayer.Services.ServiceCatalog
{
    using System.Collections.Generic;
    using TorveNor.Design.Properties;
    using TorveNor.Design.Properties.Attributes;
    using TorveNor.ServiceLayer.Utilities;

    /// <summary>
    /// Edit model for a catalog item that opens a page of a folder. InFolderID is the catalog
    /// folder holding the item; FolderID and PageName name the page that is opened.
    /// </summary>
    [ValidationRules]
    [CategoryClassification(0, "Service Catalog Item Information")]
    [CategoryClassification(1, "Page Item Information")]
    [CategoryClassification(2, "Service Information")]
    public class EditInternalLinkCatalogItemData : AbstractEditCatalogItemData, IValidationSource
    {
        private string inFolderID;
        private string folderID;
        private string pageName;
        private double serviceCost;
        private bool isCostAproximate;
        private bool canSuggestToUser;
        /// <summary>
        /// New items start with NoCost.
        /// </summary>
        private ChargeModel chargeModel = ChargeModel.NoCost;
        /// <summary>
        /// Starts at -1 until a value is set.
        /// </summary>
        private int expectedDaysToComplete = -1;
        private string serviceCatalogItemName;
        private string serviceCatalogDescription;
        private int catalogItemOrder;

        public EditInternalLinkCatalogItemData()
        {
        }

        /// <summary>
        /// Sets only the holding catalog folder. FolderID and PageName stay empty until edited, so
        /// validation reports both.
        /// </summary>
        public EditInternalLinkCatalogItemData(string inFolderID)
        {
            this.inFolderID = inFolderID;
        }

        /// <summary>
        /// Hidden from the editor and raises no change event; it travels with the model as the
        /// folder the item lives in.
        /// </summary>
        [PropertyHidden]
        public string InFolderID
        {
            get { return this.inFolderID; }
            set { this.inFolderID = value; }
        }

        /// <summary>
        /// Hidden from the editor; neither constructor sets it.
        /// </summary>
        [PropertyHidden]
        public string ItemID { get; set; }

        [PropertyClassification(new string[] { "Service Catalog Item Information" }, "Order", 4)]
        public int CatalogItemOrder
        {
            get { return this.catalogItemOrder; }
            set
            {
                // Only stores the value; no PropertyChanged is raised for the order.
                this.catalogItemOrder = value;
            }
        }

        /// <summary>
        /// RequiredProperty carries the rule for the name; GetValidationIssues does not repeat it.
        /// </summary>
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

        /// <summary>
        /// Hidden and excluded from the description; neither constructor sets it.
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

        /// <summary>
        /// The four service properties are hidden from the editor, so their values change only from
        /// code; they still raise change events.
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
        /// The folder holding the page to open, chosen with the folder picker; it is separate from
        /// InFolderID.
        /// </summary>
        [PropertyClassification(new string[] { "Page Item Information" }, "Folder", 0)]
        [FolderPickerEditor]
        public string FolderID
        {
            get { return this.folderID; }
            set
            {
                this.folderID = value;
                OnPropertyChanged("FolderID");
            }
        }

        [PropertyClassification(new string[] { "Page Item Information" }, "Page Name", 1)]
        public string PageName
        {
            get { return this.pageName; }
            set
            {
                this.pageName = value;
                OnPropertyChanged("PageName");
            }
        }

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> validationIssues = new List<ValidationIssue>();
            // Both checks run independently, so an empty folder and an empty page name give two
            // Fatal issues. An empty array means the model is valid.
            if (string.IsNullOrEmpty(this.FolderID))
            {
                // The last argument matches the property name the issue belongs to.
                validationIssues.Add(new ValidationIssue(this, "Folder selection is required", null, BreakLevel.Fatal, "FolderID"));
            }
            if (string.IsNullOrEmpty(this.PageName))
            {
                validationIssues.Add(new ValidationIssue(this, "Page name is required", null, BreakLevel.Fatal, "PageName"));
            }
            return validationIssues.ToArray();
        }
    }
}
