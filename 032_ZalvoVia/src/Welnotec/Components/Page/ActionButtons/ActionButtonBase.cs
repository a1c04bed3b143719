/*
 * Declares an empty abstract base over ConfigurableButton that NavigateButton, RunFlowButton,
 * RunFolderActionButton, RunReportButton and ServiceCatalogButton derive from, so they share one
 * common ancestor type.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Web;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using Welnotec.Components.Page.Components;
using TorveNor.Design.Flow;
using NorbeTix.UI.Controls;
using TorveNor.Design.Page;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;

namespace Welnotec.Components.Page.ActionButtons
{
    public abstract class ActionButtonBase : ConfigurableButton
    {
    }
}
