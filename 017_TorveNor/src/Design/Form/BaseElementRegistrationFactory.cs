/*
 * Supplies the form designer toolbox with stored component registrations of one element type,
 * rooted at the system Components folder. Category browsing goes through the base class's root and
 * sub-category lookups, and GetStepsInformation then reads registrations from the folder that
 * cachedFolderIds maps the node path to. Search, browse and favorites results are all turned into
 * FormToolboxInformation entries whose class name and icons come from the stored registration.
 * Favorites are split into form controls and page controls according to which element types the
 * factory serves.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.StepFactories;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities;

namespace TorveNor.Design.Form
{
    internal abstract class BaseElementRegistrationFactory : AbstractElementRegistrationFactory, IFormElementFactory
    {
        /// <summary>
        /// The root folder ID is resolved with a system user context rather than the current user,
        /// so it does not depend on who opened the designer; the factory always serves exactly one
        /// element type.
        /// </summary>
        public BaseElementRegistrationFactory(ElementType elementType, bool? includeCurrentFolder, bool? showParentFolder)
            : base(FolderService.Instance.GetSystemFolderID(new ServiceLayer.Utilities.SystemUserContext(), TorveNor.ServiceLayer.Services.Folder.SystemFolder.Components),
            new[] { elementType }, includeCurrentFolder, showParentFolder, null)
        { }


        /// <summary>
        /// Building flow steps from registrations is not supported here, and any caller that
        /// reaches this gets NotSupportedException.
        /// </summary>
        protected override IStep CreateStep(ElementRegistration registration, string stepId)
        {
            throw new NotSupportedException();
        }
        protected override string[] RootFolderName
        {
            get { return new string[] { }; }
        }

        public override bool TestTypes
        {
            get { return false; }
        }

        /// <summary>
        /// A null or empty node path asks for the top-level categories, and any deeper path asks
        /// for the children of that path.
        /// </summary>
        public virtual string[] GetCategories(string[] nodes, string currentFolderId)
        {
            if (nodes == null || nodes.Length == 0)
            {
                return GetRootCategories(string.Empty, currentFolderId);
            }
            else
            {
                return GetSubCategories(nodes, string.Empty, currentFolderId);
            }
        }

        public virtual FormToolboxInformation[] GetStepsInformation(string[] nodes, string currentFolderId)
        {
            // Node paths with no entry in cachedFolderIds produce an empty array instead of a
            // storage lookup.
            if (nodes == null || nodes.Length == 0 || !cachedFolderIds.ContainsKey(nodes))
            {
                return new FormToolboxInformation[0];
            }
            var registrations = ConfigurationStorageService.Instance.FindConfigurationsInFolder(ServiceLayer.Utilities.UserContextHolder.GetCurrent(), cachedFolderIds[nodes], elementTypes);

            if (registrations == null)
                registrations = new ElementRegistration[0];

            List<FormToolboxInformation> infosList = new List<FormToolboxInformation>();
            foreach (var reg in registrations)
            {
                // Null entries are dropped, and the node path is joined with dots for the category
                // string, so ["Inputs", "Text"] becomes "Inputs.Text".
                infosList.AddRange(CreateToolboxInformation(nodes, reg, null).Where(t => t != null).Select(t => new FormToolboxInformation(t.Label, string.Join(".", nodes ?? new string[0]), GetClassName(t.StepId), t.StepId) { CanBeFavorite = t.CanBeFavorite, IsFavorite = t.IsFavorite, FavoriteType = t.FavoriteType }));
            }

            foreach (var componentInfo in infosList)
            {
                // A registration with no class name has its stored configuration data attached
                // instead, and the icon lookup below still runs with the empty class name.
                if (string.IsNullOrWhiteSpace(componentInfo.ClassName))
                {
                    componentInfo.Data = ConfigurationStorageService.Instance.GetConfigurationData(UserContextHolder.GetCurrent(), componentInfo.RegistrationId);
                }
                var imageInfo = FormToolboxImageInfo.GetFormControlImageInfo(componentInfo.ClassName);
                componentInfo.Image = imageInfo.Item1;
                componentInfo.HoveredImage = imageInfo.Item2;
            }

            return infosList.ToArray();
        }

        protected override IEnumerable<FlowStepToolboxInformation> CreateToolboxInformation(string[] nodes, ElementRegistration registration, string designerEntityId = null)
        {
            // At most one entry is yielded per registration, and only when elementTypes is set and
            // the registration's attributes pass ContainsAll against it.
            if (elementTypes != null && registration.ElementAttribute.ContainsAll(elementTypes))
            {
                yield return new FlowStepToolboxInformation(registration.Name, nodes, registration.ComponentRegistrationId) { CanBeFavorite = true, FavoriteType = TorveNor.ServiceLayer.Services.FavoritesManager.GetFavoriteType(FavoriteReferenceType, registration.ComponentRegistrationId, designerEntityId) };
            }
        }

        protected TorveNor.ServiceLayer.Services.FavoriteReferenceType FavoriteReferenceType
        {
            get
            {
                // If any of the four form element types is served, favorites are filed as form
                // controls; every other combination is filed as page controls.
                if (elementTypes.Contains(ElementType.FormElement) || elementTypes.Contains(ElementType.EndFormElement) || elementTypes.Contains(ElementType.SimpleFormElement) || elementTypes.Contains(ElementType.FormBackgroundElement))
                {
                    return TorveNor.ServiceLayer.Services.FavoriteReferenceType.FormControl;
                }
                else
                {
                    return TorveNor.ServiceLayer.Services.FavoriteReferenceType.PageControl;
                }
            }

        }

        public virtual FormToolboxInformation[] SearchSteps(string searchString, int maxRecords, string currentFolderId)
        {
            // The base search runs with empty node and flow arguments, so results come from the
            // whole tree under the root folder.
            FlowStepToolboxInformation[] information = base.SearchSteps(string.Empty, string.Empty, searchString, maxRecords);
            if (information == null)
                information = new FlowStepToolboxInformation[0];

            List<FormToolboxInformation> toolboxInfos = new List<FormToolboxInformation>();
            foreach (var info in information)
            {
                string className = GetClassName(info.StepId);
                var imageInfo = FormToolboxImageInfo.GetFormControlImageInfo(className);
                toolboxInfos.Add(new FormToolboxInformation(info.Label, string.Join(".", info.StepNode ?? new string[0]), className, info.StepId, imageInfo.Item1, imageInfo.Item2));
            }

            FormToolboxInformation[] toolbox = toolboxInfos.ToArray();


            // Grouping by RegistrationId keeps only the first result for each registration, so a
            // component found through several paths is listed once.
            toolbox = toolbox.Where(tool => toolbox.Length > 0)
                             .GroupBy(tool => tool.RegistrationId)
                             .Where(g => g.Count() >= 1)
                             .Select(g => g.First()).ToArray();
            return toolbox;
        }

        public virtual FormToolboxInformation[] GetFavoriteSteps()
        {
            List<FormToolboxInformation> results = new List<FormToolboxInformation>();
            List<TorveNor.ServiceLayer.Services.FavoriteReturn> availableFavorites = new List<TorveNor.ServiceLayer.Services.FavoriteReturn>();
            string referenceIdType = TorveNor.ServiceLayer.Services.FavoritesManager.GetReferenceIdType(FavoriteReferenceType);
            var favList = TorveNor.ServiceLayer.Services.FavoritesManager.GetFavoritesForCurrentUser(FavoriteReferenceType, referenceIdType, false) ?? new TorveNor.ServiceLayer.Services.FavoriteReturn[0];
            for (int i = 0; i < favList.Length; i++)
            {
                var fav = favList[i];
                // Duplicate favorites with the same ReferenceId are collapsed, keeping the first
                // one returned.
                if (fav != null && !availableFavorites.Any(fr => fr != null && fr.ReferenceId == fav.ReferenceId))
                {
                    availableFavorites.Add(fav);
                }
            }

            foreach (var fav in availableFavorites)
            {
                var registration = TorveNor.ServiceLayer.Services.ConfigurationStorage.ConfigurationStorageService.GetInternal(TorveNor.ServiceLayer.Utilities.UserContextHolder.GetCurrent(), fav.ReferenceId, false);
                // A favorite is kept only if its registration still exists and shares at least one
                // element type with this factory.
                if (registration != null && elementTypes.Any(factoryElementType => registration.ElementAttribute.Any(regType => regType == factoryElementType)))
                {
                    string className = GetClassName(fav.ReferenceId);
                    var imageInfo = FormToolboxImageInfo.GetFormControlImageInfo(className);
                    results.Add(new FormToolboxInformation(fav.Name, "FavoritesFolder", className, fav.ReferenceId)
                    {
                        Category = registration.ContainingFolderFullPath.Split('/'),
                        CanBeFavorite = true,
                        FavoriteType = fav.FavoriteType,
                        IsFavorite = true,
                        Image = imageInfo.Item1,
                        HoveredImage = imageInfo.Item2
                    });
                }
            }
            return results.ToArray();
        }

        /// <summary>
        /// Returns an empty string when the registration cannot be loaded for the current user, and
        /// callers treat that as "no class".
        /// </summary>
        private string GetClassName(string registrationId)
        {
            var element = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), registrationId, false);
            if (element != null)
                return element.ClassName;
            return string.Empty;
        }
    }
}
