/*
 * Configures a page button bound to a service catalog item. CatalogItemId is the hidden stored
 * key, and CatalogItemName is its persisted read-only display. That display's visibility follows
 * HasCatalogItemId, which is computed from the id. GetElementUsages adds the catalog item to the
 * base usages.
 */
using TorveNor.Design;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Page;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using Welnotec.Components.Page.Components;
using System.Collections.Generic;
using System.Linq;
using System.Web;

namespace Welnotec.Components.Page.ActionButtons
{
    public sealed  class ServiceCatalogButton : ActionButtonBase
    {
        string catalogItemId;

        [PropertyHidden]
        [WritableValue]
        public string CatalogItemId
        {
            get { return catalogItemId; }
            set
            {
                // Unchanged ids skip the notification, and HasCatalogItemId is not notified by
                // this setter.
                if (catalogItemId == value)
                    return;
                catalogItemId = value;
                OnPropertyChanged("CatalogItemId");
            }
        }
        [PropertyHiddenByValue("HasCatalogItemId", true)]
        [PropertyClassification(10, "Catalog Item", "Link Information")]
        [ReadonlyEditor]
        [WritableValue]
        public string CatalogItemName { get; set; }
        [PropertyHidden]
        public bool HasCatalogItemId => !string.IsNullOrWhiteSpace(catalogItemId);

        public override ElementUsageData[] GetElementUsages()
        {
            // A null base result is read as empty, and a blank or whitespace CatalogItemId adds
            // nothing.
            List<ElementUsageData> result = new List<ElementUsageData>(base.GetElementUsages() ?? new ElementUsageData[0]);
            if (!string.IsNullOrWhiteSpace(this.CatalogItemId))
                result.Add(new ElementUsageData
                {
                    ToEntityId = CatalogItemId,
                    Role = ElementUsageRole.CatalogItem
                });
            return result.ToArray();
        }

    }
}
