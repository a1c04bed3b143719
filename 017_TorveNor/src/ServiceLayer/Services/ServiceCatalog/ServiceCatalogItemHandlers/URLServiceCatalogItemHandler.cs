/*
 * Opens a URL from a catalog item. The handler stores the address, the window width and height,
 * whether the address is relative to the base URL, and a HasChrome flag. GetServiceActions turns
 * these into one OpenUrlAction and picks the constructor by RelativeToBaseUrl. GetEditActions
 * fills the edit form from GetURLData. EditURLCatalogItem, the form's callback, reloads the item
 * by ItemID, writes the URL settings to its handler and the catalog settings to the item, and
 * saves. Visible always returns true, so no permission check applies.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.ServiceCatalog.ServiceCatalogItemHandlers
{
    [Writable]
    public class URLServiceCatalogItemHandler : IServiceCatalogItemHandler
    {
        /// <summary>
        /// These five fields are the per-item state. A constructor that leaves them unset gives
        /// width and height 0, url null and both flags false.
        /// </summary>
        [WritableValue] private int width;
        [WritableValue] private int height;
        [WritableValue] private string url;
        [WritableValue] private bool relativeToBaseURL;
        [WritableValue] private bool hasChrome;

        public URLServiceCatalogItemHandler() { }

        public URLServiceCatalogItemHandler(string url)
        {
            this.url = url;
        }

        /// <summary>
        /// Sets everything except hasChrome, which stays false until HasChrome is assigned.
        /// </summary>
        public URLServiceCatalogItemHandler(int width, int height, string url, bool relativeToBaseUrl)
        {
            this.width = width;
            this.height = height;
            this.url = url;
            this.relativeToBaseURL = relativeToBaseUrl;
        }

        public int Width
        {
            get => this.width;
            set => this.width = value;
        }

        public int Height
        {
            get => this.height;
            set => this.height = value;
        }

        public string Url
        {
            get => this.url;
            set => this.url = value;
        }
        public bool RelativeToBaseUrl
        {
            get => this.relativeToBaseURL;
            set => this.relativeToBaseURL = value;
        }

        public bool HasChrome
        {
            get => this.hasChrome;
            set => this.hasChrome = value;
        }
        /// <summary>
        /// Always returns exactly one action, whatever url holds, including null or empty.
        /// </summary>
        public BaseActionType[] GetServiceActions(AbstractUserContext userContext, ServiceCatalogItem item)
        {
            List<BaseActionType> actions = new List<BaseActionType>();

            // The relative branch uses the overload with two extra true arguments. Both calls pass
            // Height before Width, the reverse of this class's constructor order.
            if (this.RelativeToBaseUrl)
            {
                actions.Add(new OpenUrlAction("Open URL", "Opens the url", null, this.url, true, true, this.Height, this.Width, this.HasChrome)
                {
                    IsDefaultGridAction = true
                });
            }
            else
            {
                actions.Add(new OpenUrlAction("Open URL", "Opens the url", null, this.url, this.Height, this.Width, this.HasChrome)
                {
                    IsDefaultGridAction = true
                });
            }

            return actions.ToArray();
        }

        public override string ToString()
        {
            return "URLServiceCatalogItemHandler";
        }

        /// <summary>
        /// Casts item.Handler to this type, so another handler type throws InvalidCastException.
        /// URL, size and chrome settings come from that handler; the rest come from the item.
        /// </summary>
        private EditURLCatalogItemData GetURLData(ServiceCatalogItem item)
        {
            EditURLCatalogItemData editURLCatalogItemData = new EditURLCatalogItemData(item.EntityFolderID);

            var urlHandler = (URLServiceCatalogItemHandler) item.Handler;

            editURLCatalogItemData.Url = urlHandler.Url;
            editURLCatalogItemData.ItemID = item.ServiceCatalogId;
            editURLCatalogItemData.RelativeToBaseURL = urlHandler.RelativeToBaseUrl;
            editURLCatalogItemData.ServiceCost = item.ServiceCost;
            editURLCatalogItemData.ServiceCatalogItemName = item.EntityName;
            editURLCatalogItemData.ServiceCatalogDescription = item.EntityDescription;
            editURLCatalogItemData.IsCostAproximate = item.IsCostAproximate;
            editURLCatalogItemData.ExpectedDaysToComplete = item.ExpectedDaysToComplete;
            editURLCatalogItemData.ChargeModel = item.ChargeModel;
            editURLCatalogItemData.CanSuggestToUser = item.CanSuggestToUser;
            editURLCatalogItemData.Height = urlHandler.Height;
            editURLCatalogItemData.Width = urlHandler.Width;
            editURLCatalogItemData.HasChrome = urlHandler.HasChrome;
            editURLCatalogItemData.CatalogItemOrder = item.CatalogItemOrder;
            editURLCatalogItemData.Color = item.Color;
            editURLCatalogItemData.ShowOnMobile = item.ShowOnMobile;
            editURLCatalogItemData.Image = item.ImageInfo;

            return editURLCatalogItemData;


        }
        /// <summary>
        /// Runs when the edit form is saved. It casts the object back to EditURLCatalogItemData,
        /// reloads the item by ItemID, and updates the handler that item carries rather than this
        /// instance.
        /// </summary>
        private void EditURLCatalogItem(AbstractUserContext userContext, Object urlCatalogData)
        {
            EditURLCatalogItemData editURLCatalogItemData = (EditURLCatalogItemData) urlCatalogData;

            ServiceCatalogItem item = ServiceCatalogService.Instance.GetByID(userContext ,editURLCatalogItemData.ItemID);

            URLServiceCatalogItemHandler urlHandler =  (URLServiceCatalogItemHandler)item.Handler;

            urlHandler.Url = editURLCatalogItemData.Url;
            urlHandler.RelativeToBaseUrl = editURLCatalogItemData.RelativeToBaseURL;
            // Each URL setting read in GetURLData is written back here, so a new setting needs
            // both sides.
            urlHandler.Height = editURLCatalogItemData.Height;
            urlHandler.Width = editURLCatalogItemData.Width;
            urlHandler.HasChrome = editURLCatalogItemData.HasChrome;

            item.Handler = urlHandler;
            item.EntityName = editURLCatalogItemData.ServiceCatalogItemName;
            item.EntityDescription = editURLCatalogItemData.ServiceCatalogDescription;
            item.ServiceCost = editURLCatalogItemData.ServiceCost;
            item.ChargeModel = editURLCatalogItemData.ChargeModel;
            item.CanSuggestToUser = editURLCatalogItemData.CanSuggestToUser;
            item.ExpectedDaysToComplete = editURLCatalogItemData.ExpectedDaysToComplete;
            item.IsCostAproximate = editURLCatalogItemData.IsCostAproximate;
            item.CatalogItemOrder = editURLCatalogItemData.CatalogItemOrder;
            item.Color = editURLCatalogItemData.Color;
            item.ShowOnMobile = editURLCatalogItemData.ShowOnMobile;
            item.ImageInfo = editURLCatalogItemData.Image;
            ServiceCatalogService.Instance.Save(userContext ,item);
        }

        /// <summary>
        /// GetURLData runs while the action is built, so the form opens with the item's values at
        /// this moment.
        /// </summary>
        public BaseActionType[] GetEditActions(AbstractUserContext userContext, ServiceCatalogItem item)
        {
            return new List<BaseActionType>()
            {
                new EditObjectAction(
                    typeof(EditURLCatalogItemData), 
                    "Edit",
                    "Edits a url service catalog item",
                    null,
                    "Edit URLServiceCatalogitem",
                    GetURLData(item), 
                    this.EditURLCatalogItem)
                {
                    RefreshScope = ActionRefreshScope.Self,
                    OkActionName = "SAVE",
                    CancelActionName = null
                }
            }.ToArray();
        }

        public bool Visible
        {
            get
            {
                return true;
            }
        }
    }
}
