/*
 * Holds the editable fields of a catalog item that opens a URL, laid out in three editor
 * categories. FolderID here is the catalog folder the item is placed in and is hidden, as are
 * ItemID, IsEdit and the cost fields. The URL category carries the address, whether it is relative
 * to the portal base URL, the window height and width and a chrome flag. GetValidationIssues only
 * checks that a URL is present.
 */
namespace TorveNor.ServiceLayer.Services.ServiceCatalog
{
    using System.Collections.Generic;
    using TorveNor.Design.Properties;
    using TorveNor.Design.Properties.Attributes;
    using TorveNor.ServiceLayer.Utilities;

    /// <summary>
    /// Edit model for a catalog item that opens a URL, absolute or relative to the portal base
    /// URL, in a window of the given size.
    /// </summary>
    [ValidationRules]
    [CategoryClassification(0, "Service Catalog Item Information")]
    [CategoryClassification(1, "URL Item Information")]
    [CategoryClassification(2, "Service Information")]
    public class EditURLCatalogItemData : AbstractEditCatalogItemData, IValidationSource
    {
        private string folderID;
        private double serviceCost;
        private bool isCostAproximate;
        private bool canSuggestToUser;
        /// <summary>
        /// New items start with NoCost.
        /// </summary>
        private ChargeModel chargeModel = ChargeModel.NoCost;
        /// <summary>
        /// Starts at -1 until set, as in the page item model.
        /// </summary>
        private int expectedDaysToComplete = -1;
        private string serviceCatalogItemName;
        private string serviceCatalogDescription;
        private int catalogItemOrder;
        private string url;
        private bool relativeToBaseURL;
        /// <summary>
        /// Height and width start at 0 and are stored as given; nothing here checks their range.
        /// </summary>
        private int height;
        private int width;
        private bool hasChrome;

        public EditURLCatalogItemData()
        {
        }

        /// <summary>
        /// FolderID is the catalog folder the new item goes into.
        /// </summary>
        public EditURLCatalogItemData(string folderID)
        {
            this.folderID = folderID;
        }

        /// <summary>
        /// Unlike the page model, where FolderID is the page to open, here it is the holding
        /// folder; it raises no change event.
        /// </summary>
        [PropertyHidden]
        public string FolderID
        {
            get { return this.folderID; }
            set { this.folderID = value; }
        }

        /// <summary>
        /// Hidden; neither constructor sets it.
        /// </summary>
        [PropertyHidden]
        public string ItemID { get; set; }

        [PropertyClassification(new string[] { "Service Catalog Item Information" }, "Order", 4)]
        public int CatalogItemOrder
        {
            get { return this.catalogItemOrder; }
            set
            {
                // Stores the order without raising PropertyChanged.
                this.catalogItemOrder = value;
            }
        }

        /// <summary>
        /// Required by its attribute; GetValidationIssues does not check the name.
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
        /// Hidden cost fields; they keep their defaults unless code sets them.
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
        /// The same rule is checked again in GetValidationIssues.
        /// </summary>
        [PropertyClassification(new string[] { "URL Item Information" }, "URL", 0)]
        [RequiredProperty("URL is required")]
        public string Url
        {
            get { return this.url; }
            set
            {
                this.url = value;
                OnPropertyChanged("Url");
            }
        }

        /// <summary>
        /// Only a flag; this model does not join Url with the portal base URL itself.
        /// </summary>
        [PropertyClassification(new string[] { "URL Item Information" }, "Relative To Base URL", 1)]
        public bool RelativeToBaseURL
        {
            get { return this.relativeToBaseURL; }
            set
            {
                this.relativeToBaseURL = value;
                OnPropertyChanged("RelativeToBaseURL");
            }
        }

        [PropertyClassification(new string[] { "URL Item Information" }, "Height", 2)]
        public int Height
        {
            get { return this.height; }
            set
            {
                this.height = value;
                OnPropertyChanged("Height");
            }
        }

        [PropertyClassification(new string[] { "URL Item Information" }, "Width", 3)]
        public int Width
        {
            get { return this.width; }
            set
            {
                this.width = value;
                OnPropertyChanged("Width");
            }
        }

        [PropertyClassification(new string[] { "URL Item Information" }, "Has Chrome", 4)]
        public bool HasChrome
        {
            get { return this.hasChrome; }
            set
            {
                this.hasChrome = value;
                OnPropertyChanged("HasChrome");
            }
        }

        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> validationIssues = new List<ValidationIssue>();
            // IsNullOrEmpty lets a whitespace-only URL pass. An empty array means the model is
            // valid.
            if (string.IsNullOrEmpty(this.Url))
            {
                // Fatal, and attached to the Url property.
                validationIssues.Add(new ValidationIssue(this, "URL is required", null, BreakLevel.Fatal, "Url"));
            }
            return validationIssues.ToArray();
        }
    }
}
