/*
 * Provides a diagram tile behavior for flows kept in a folder whose behavior is
 * FlowExecutionExtensionActionsFolderBehavior. On save it makes sure a companion page element
 * exists in the same folder. That page gets a single-cell grid surface holding a chromeless
 * diagram tile view part bound to the flow's registration id, plus a stored PageData record. An
 * existing page is left as is, so later saves do not rebuild it. GetAdditionalActions contributes
 * no actions.
 */
using System.Linq;
using TorveNor;
using TorveNor.Design.Flow.CoreSteps.Metro;
using TorveNor.Design.EntityActions;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities.Data;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Services.Folder;
using System;
using TorveNor.Design.ConfigurationStorage;
using Welnotec.Designers.Forms.Containers;
using Welnotec.Designers.Forms.Containers.Internals;
using TorveNor.ComponentData;
using NorbeTix.UI.Controls;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.Design.Flow.DiagramTile
{
    public class FlowExecutionDiagramTileFlowBehavior : DiagramTileFlowBehavior, ISaveAwareFlowBehavior
    {

        #region IFlowBehavior Members

        public override string Name
        {
            get { return "Diagram Tile [Flow Execution]"; }
        }

        public override bool IsUserSettable
        {
            get { return false; }
        }


        #endregion

        

        #region ISaveAwareFlowBehavior Members

        /// <summary>
        /// The folder id is checked for null before GetFolder is called. Example: registration id
        /// "abc" named "X" gets a page "abc.page" named "X Page", with page data "abc.page.data".
        /// </summary>
        public void OnSave(ElementRegistration elementRegistration, Flow flow)
        {
            // any extra config on save
            if (elementRegistration.EntityFolderID != null
                && elementRegistration.GetFolder()
                                .GetFolderBehavior() is FlowExecutionExtensionActionsFolderBehavior)
            {
                // The page is found by its derived id; when it already exists, the whole creation
                // block below is skipped.
                var page = elementRegistration.GetFolder().GetEntitiesOfType<ElementRegistration>()
                    .FirstOrDefault(e => e.ComponentRegistrationId == elementRegistration.ComponentRegistrationId + ".page");
                if (page == null)
                {
                    page = new ElementRegistration();
                    page.EntityFolderID = elementRegistration.EntityFolderID;
                    page.EntityName = elementRegistration.EntityName + " Page";
                    page.ElementAttribute = new[] { ElementType.Page };
                    page.ComponentRegistrationId = elementRegistration.ComponentRegistrationId + ".page";


                    // The new page surface is a 1500 by 1000 page with a grid as its root
                    // container.
                    FormSurface surface = new FormSurface();
                    surface.DesignerHeight = 1000;
                    surface.DesignerWidth = 1500;
                    surface.RootContainerType = TorveNor.ComponentData.RootContainerType.Grid;
                    surface.FormSurfaceType = FormSurfaceType.Page;

                    // Associate your surface with your element at this time
                    SilverGrid rootGrid = surface.RootContainer as SilverGrid;

                    // The view part type is looked up by full name at run time. If it is absent, a
                    // LoggedException is thrown before the surface or page data is saved.
                    Type t = TypeUtilities.FindTypeByFullName("Silverdark.Components.Page.DiagramTileViewPart",true);
                    if (t == null)
                    {
                        throw new LoggedException("could not find type Silverdark.Components.Page.DiagramTileViewPart");
                    }
                    object partPage = Activator.CreateInstance(t);
                    
                    // Properties are set by name. FlowId ties the view part to this flow's
                    // registration id.
                    DataUtilities.SetValue(partPage, "FlowId", elementRegistration.ComponentRegistrationId);
                    DataUtilities.SetValue(partPage, "SilverPartType", SilverPartType.Chromeless);
                    // One row and one column, each with RequestedSize 100 and Resize layout,
                    // holding the view part as the only child.
                    rootGrid.Initialize(
                        new[]{
                            new SilverGridRow{RequestedSize = 100, LayoutType = LayoutElementType.Resize},
                        },
                        new[]{
                            new SilverGridColumn{RequestedSize = 100, LayoutType = LayoutElementType.Resize},
                        },
                        new[]{
                            new SilverGridChildInfo(partPage, 0, 1, 0, 1)
                        });

                    // Save your surface
                    FormSurfaceHelpers.SaveSurface(surface, page, null);
                    
                    // ConfigurationStorageID points the page data at the new page's id. It is
                    // stored only after the surface has been saved.
                    var pageConfig = new PageData
                    {
                        EntityName = page.EntityName,
                        PageDataID = page.ComponentRegistrationId + ".data",
                        ConfigurationStorageID = page.ComponentRegistrationId,
                        EntityFolderID = page.EntityFolderID,
                        Order = 20
                    };
                    pageConfig.Store();
                }
            }
        }

        #endregion

        #region IAllowExtendedActionsBehavior Members

        /// <summary>
        /// No extra actions; always an empty array.
        /// </summary>
        public BaseActionType[] GetAdditionalActions(ElementRegistration elementRegistration, Flow flow)
        {
            // There are no additional actions, 
            return new BaseActionType[0];
        }



        #endregion
    }
}
