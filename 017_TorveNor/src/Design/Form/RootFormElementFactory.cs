/*
 * Combines several form element factories into one toolbox source and picks the set by element
 * type. Page elements get page, report, navigation, action, service catalog, flow, image, page
 * JavaScript and tile factories. Print page templates get only form elements and page images.
 * Every other type gets form elements, user controls, form images, action and data JavaScript
 * controls, and tiles. Each query asks every factory in list order, treats a null answer as empty
 * and joins the results.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using TorveNor.Design.Flow;
using TorveNor.Design.Form.JavaScriptControls;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Utilities;

namespace TorveNor.Design.Form
{
    internal sealed class RootFormElementFactory : IFormElementFactory
    {
        private IFormElementFactory[] factories;

        public RootFormElementFactory(ElementType elementType)
        {
            if (elementType == ElementType.PageElement)
            {
                factories = new IFormElementFactory[]
                {
                    new FormElementsFactory(elementType),
                    new ReportElementsFactory(),
                    new PageNavigationElementFactory(null),
                    new PageActionElementFactory(null),
                    new PageServiceCatalogElementFactory("SERVICE CATALOG FOLDER"),
                    new PageFlowElementFactory(null),
                    new PageImageFactory(ElementType.PageElement),
                    new JSControlFactory(ElementType.JavaScriptPageControl),
                    new TilesElementFactory(elementType, null)
                };
                // Returns early so the default list below does not replace this one.
                return;
            }

            if(elementType == ElementType.PrintPageTemplateElement)
            {
                factories = new IFormElementFactory[]
                {
                    new FormElementsFactory(elementType),
                    new PageImageFactory(elementType)
                };
                // Print page templates stop here with just these two factories.
                return;
            }

            factories = new IFormElementFactory[]
            {
                new FormElementsFactory(elementType),
                new UserControlsFactory(null),
                new FormImageFactory(),
                new JSControlFactory(ElementType.JavaScriptActionControl),
                new JSControlFactory(ElementType.JavaScriptDataControl),
                new TilesElementFactory(elementType, null)
            };
        }

        /// <summary>
        /// Categories are deduplicated by exact string and keep first-seen order; for example,
        /// factories returning [A, B] and [B, C] give [A, B, C].
        /// </summary>
        public string[] GetCategories(string[] nodes, string currentFolderId)
        {
            List<string> ret = new List<string>();

            foreach(IFormElementFactory factory in factories)
            {
                foreach(string category in factory.GetCategories(nodes, currentFolderId) ?? new string[] { })
                {
                    if(!ret.Contains(category))
                    {
                        ret.Add(category);
                    }
                }
            }

            return ret.ToArray();
        }

        /// <summary>
        /// Step information is appended in factory order with no deduplication.
        /// </summary>
        public FormToolboxInformation[] GetStepsInformation(string[] nodes, string currentFolderId)
        {
            List<FormToolboxInformation> ret = new List<FormToolboxInformation>();

            foreach(IFormElementFactory factory in factories)
            {
                var stepsInfo = factory.GetStepsInformation(nodes, currentFolderId) ?? new FormToolboxInformation[] { };
                foreach(FormToolboxInformation info in stepsInfo)
                {
                    ret.Add(info);
                }
            }

            return ret.ToArray();
        }

        /// <summary>
        /// maxRecords goes to each factory on its own, so the combined result can exceed it; three
        /// factories returning up to 10 each give up to 30 entries.
        /// </summary>
        public FormToolboxInformation[] SearchSteps(string searchString, int maxRecords, string currentFolderId)
        {
            List<FormToolboxInformation> result = new List<FormToolboxInformation>();
            foreach(IFormElementFactory factory in factories)
            {
                result.AddRange(factory.SearchSteps(searchString, maxRecords, currentFolderId) ?? new FormToolboxInformation[]{ });
            }
            return result.ToArray();
        }

        /// <summary>
        /// A favorite is skipped when one with the same Label, ClassName, RegistrationId and Path
        /// is already in the list, so the earliest factory's entry wins.
        /// </summary>
        public FormToolboxInformation[] GetFavoriteSteps()
        {
            List<FormToolboxInformation> ret = new List<FormToolboxInformation>();

            foreach (IFormElementFactory factory in factories)
            {
                var stepsInfo = factory.GetFavoriteSteps() ?? new FormToolboxInformation[] { };
                foreach (FormToolboxInformation info in stepsInfo)
                {
                    // Check to make sure that we dont accidentally or intentionally add the steps twice
                    if (!ret.Any(item => item.Label == info.Label && item.ClassName == info.ClassName && item.RegistrationId == info.RegistrationId && item.Path == info.Path))
                    {
                        ret.Add(info);
                    }
                }
            }

            return ret.ToArray();
        }
    }
}
