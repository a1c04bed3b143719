/*
 * Supplies the form and page designer toolbox with tile entries. At the "Tiles" root it offers
 * built-in empty tile controls, and in folders it lists stored configurations. Each
 * configuration's behavior type name picks an ITileElementFactory through
 * TileElementFactoryFetcher, and that factory supplies the entry's title, control class name and
 * configuration data. Which configurations and folders are visible depends on TypeFilter. That
 * filter is a union of the filters of every ITileElementFactory implementation whose SupportedFor
 * includes this instance's element type. The flow-step members of the base factory either return
 * empty arrays or throw.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using TorveNor.ComponentData;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.StepFactories;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using Welnotec.Components.Page;
using Welnotec.Components.Page.Tiles;

namespace TorveNor.Design.Form
{
    /// <summary>
    /// Its element type decides both which tile factories feed TypeFilter and whether GetEmptyTiles
    /// offers only the Diagram Tile or all four built-in tiles.
    /// </summary>
    public class TilesElementFactory : AbstractORMEntityFactory<Folder> ,IFormElementFactory
    {
        public TilesElementFactory(ElementType elementType, string rootFolderId = null) : base(rootFolderId, true, true, true)
        {
            // This overwrites the field's PageElement default, so the passed value is the one
            // every later call sees.
            _elementType = elementType;
        }

        /// <summary>
        /// The first name, "Tiles", is also the node path that GetStepsInformation and SearchSteps
        /// treat as the root holding the empty tiles.
        /// </summary>
        protected override string[] RootFolderName => new string[]{ "Tiles", "[Select Tiles]" };

        public override IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// A null or empty path asks for root categories, and anything deeper is resolved under the
        /// given path; both helpers come from the base factory.
        /// </summary>
        public string[] GetCategories(string[] nodes, string currentFolderId)
        {
            if (nodes == null || nodes.Length == 0)
                return GetRootCategories(string.Empty, currentFolderId);

            return GetSubCategories(nodes, string.Empty, currentFolderId);
        }

        public FormToolboxInformation[] GetFavoriteSteps()
        {
            // This is always empty, which matches CreateToolboxInformation setting CanBeFavorite
            // to false.
            return new FormToolboxInformation[0];
        }

        /// <summary>
        /// When the path maps to a folder id in the base class cache, the result holds one entry
        /// per stored configuration in that folder. When the path is exactly the root name, it
        /// holds the built-in empty tiles. Otherwise it is empty.
        /// </summary>
        public FormToolboxInformation[] GetStepsInformation(string[] nodes, string currentFolderId)
        {
            var folderId = cachedFolderIds.ContainsKey(nodes) ? cachedFolderIds[nodes] : null;
            var result = new List<FormToolboxInformation>();
            if (folderId != null)
            {
                var folder = EntityServiceHelper.GetByID<Folder>(FolderService.Instance, UserContextHolder.GetCurrent(), folderId, false);
                if (folder != null)
                {
                    // The query uses TypeFilter, so only configurations whose behavior type
                    // belongs to a supported tile factory come back.
                    var configurations = ConfigurationStorageService.Instance.FindConfigurationsInFolderByQuery(UserContextHolder.GetCurrent(), folderId, TypeFilter);

                    foreach (ElementRegistration config in configurations)
                    {
                        // Configurations marked as Template are skipped. A null ElementAttribute
                        // is treated as having no marks, so that configuration is listed.
                        if ((config.ElementAttribute ?? new ElementType[0]).Contains(ElementType.Template))
                            continue;
                        result.AddRange(CreateToolboxInformation(folder, config));
                    }
                }
            }
            else if (nodes != null && nodes.Length == 1 && nodes[0] == RootFolderName[0])
            {
                result.AddRange(GetEmptyTiles(nodes));
            }
            return result.ToArray();
        }

        /// <summary>
        /// The result holds one entry for any other element type and four for PageElement. Each
        /// entry's category is nodes[0], so callers must pass a non-empty path.
        /// </summary>
        private FormToolboxInformation[] GetEmptyTiles(string[] nodes)
        {
            List<FormToolboxInformation> result = new List<FormToolboxInformation>();
            string TileControlClassname = typeof (DiagramTileViewPart).FullName;
            // The light and dark icons are looked up by the control's full class name.
            var (Image, DarkImage) = FormToolboxImageInfo.GetFormControlImageInfo(TileControlClassname);
            result.Add(new FormToolboxInformation("Diagram Tile", nodes[0], TileControlClassname, string.Empty, Image, DarkImage));
            // Form Tile, Simple Tile and Simple Tiles are offered only for page elements, which
            // matches the SupportedFor lists of the factories below.
            if (_elementType == ElementType.PageElement)
            {
                string FormTilePartClassname = typeof (Design.Form.ComponentData.FormTilePart).FullName;
                string TilePagePartClassname = typeof (Welnotec.Components.Page.Tiles.TilePagePart).FullName;
                string TilesPagePartClassname = typeof (Welnotec.Components.Page.Tiles.TilesPagePart).FullName;

                var (FormTileImage, FormTileDarkImage) = FormToolboxImageInfo.GetFormControlImageInfo(FormTilePartClassname);
                var (SimpleTileImage, SimpleTileDarkImage) = FormToolboxImageInfo.GetFormControlImageInfo(TilePagePartClassname);
                var (SimpleTilesImage, SimpleTilesDarkImage) = FormToolboxImageInfo.GetFormControlImageInfo(TilesPagePartClassname);

                result.Add(new FormToolboxInformation("Form Tile", nodes[0], FormTilePartClassname, string.Empty, FormTileImage, FormTileDarkImage));
                result.Add(new FormToolboxInformation("Simple Tile", nodes[0], TilePagePartClassname, string.Empty, SimpleTileImage, SimpleTileDarkImage));
                result.Add(new FormToolboxInformation("Simple Tiles", nodes[0], TilesPagePartClassname, string.Empty, SimpleTilesImage, SimpleTilesDarkImage));
            }
            return result.ToArray();
        }

        /// <summary>
        /// The factory is chosen by the registration's behavior type. If no factory is returned,
        /// the configuration data is an empty list.
        /// </summary>
        protected List<DataPair> GetConfigurationData(Folder folder, ElementRegistration element)
        {
            ITileElementFactory factory = TileElementFactoryFetcher.GetFactory(element);
            return factory != null ? factory.GetConfigurationData(folder, element) : new List<DataPair>();
        }

        /// <summary>
        /// The label joins the factory title and the configuration name. A TileFormBehavior
        /// configuration named "Orders" shows as "Tile Form: Orders", filed under the folder's full
        /// path.
        /// </summary>
        private FormToolboxInformation[] CreateToolboxInformation(Folder folder, ElementRegistration element)
        {
            // If either the folder or the element is missing, no entry is produced.
            if (folder == null || element == null)
            {
                return new FormToolboxInformation[0];
            }


            List<DataPair> configurationData = GetConfigurationData(folder, element);
            // The same cached factory that GetConfigurationData used is fetched again here,
            // because its control class name and title are needed too.
            var factory = TileElementFactoryFetcher.GetFactory(element);
            var (Image, DarkImage) = FormToolboxImageInfo.GetFormControlImageInfo(factory.ControlClassName);
            return new[]
            {
                new FormToolboxInformation(factory.Title + ": " + element.Name, folder.FullPath, factory.ControlClassName, string.Empty, Image,
                    DarkImage)
                {
                    // The data pairs carry the id of the chosen configuration to the control being
                    // placed.
                    ConfigurationData = configurationData.ToArray(),
                    CanBeFavorite = false
                }
            };
                
        }

        /// <summary>
        /// Flow designers get nothing from this factory; it serves only the form toolbox overloads.
        /// </summary>
        public override FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId)
        {
            return new FlowStepToolboxInformation[0];
        }

        /// <summary>
        /// Only the built-in empty tiles are searched, with a case-insensitive substring match on
        /// the label. For a page element, "simple" matches "Simple Tile" and "Simple Tiles", and
        /// "tile" matches all four.
        /// </summary>
        public FormToolboxInformation[] SearchSteps(string searchString, int maxRecords, string currentFolderId)
        {
            return GetEmptyTiles(RootFolderName)
                .Where(s => s.Label.IndexOf(searchString, StringComparison.OrdinalIgnoreCase) > -1).ToArray();
        }

        protected override FlowStepToolboxInformation[] GetInfoForEntity(Folder entity, string[] nodes, string designerEntityId)
        {
            return new FlowStepToolboxInformation[0];
        }

        /// <summary>
        /// The factory list is resolved by reflection once per instance and then cached. A new
        /// UnionFilter is built on every read. For FormElement, of the factories here only
        /// DiagramTileElementFactory qualifies, because it is the only one whose SupportedFor goes
        /// beyond PageElement.
        /// </summary>
        protected virtual BaseElementRegistrationFilter TypeFilter
        {
            get
            {
                if(_supportedTileFacotries == null)
                    _supportedTileFacotries = TileElementFactoryFetcher.GetAllTileElementFactory(_elementType);

                return new UnionFilter(_supportedTileFacotries.Select(s => s.TypeFilter).ToArray());
            }
        }

        /// <summary>
        /// A blank or whitespace id means the tree root. Either query keeps only folders that hold
        /// configurations matching TypeFilter.
        /// </summary>
        protected override Storage<string, string>[] GetSubFolders(string folderId)
        {
            Folder[] folders = String.IsNullOrWhiteSpace(folderId) ? ConfigurationStorageService.Instance.FindRootFoldersWithConfigurationsByQuery(UserContextHolder.GetCurrent(), TypeFilter) : ConfigurationStorageService.Instance.FindSubFoldersWithConfigurationsByQuery(UserContextHolder.GetCurrent(), folderId, TypeFilter);
            if (folders == null)
            {
                folders = new Folder[0];
            }

            // Null folders, folders not shown in the tree and hidden folders are dropped. Each
            // remaining folder becomes a name and id pair.
            return folders.Where(f => f != null && f.ShowInTree && !f.Hidden).Select(f => new Storage<string, string>(f.EntityName, f.FolderID)).ToArray();
        }

        /// <summary>
        /// This is null until the first read of TypeFilter fills it.
        /// </summary>
        private ITileElementFactory[] _supportedTileFacotries;
        private ElementType _elementType = ElementType.PageElement;
    }

    /// <summary>
    /// Maps a configuration's behavior type name to a factory instance, and finds every factory
    /// that applies to an element type.
    /// </summary>
    static class TileElementFactoryFetcher
    {
        /// <summary>
        /// The dictionary is static, so one factory instance per behavior type is shared by every
        /// TilesElementFactory.
        /// </summary>
        private static readonly SyncDictionary<string, ITileElementFactory> dict = new SyncDictionary<string, ITileElementFactory>();
        public static ITileElementFactory GetFactory(ElementRegistration element)
        {
            // Only the six behavior types below ever get an entry, and each entry is created at
            // most once per type. The lookup on the return line assumes the type was one of them.
            if (!dict.ContainsKey(element.BehaviorType))
            {
                if (element.BehaviorType == typeof(TileFormBehavior).FullName)
                {
                    dict[element.BehaviorType] = new TilesFormElementFactory();
                }

                if (element.BehaviorType == typeof(Design.Flow.DiagramTile.DiagramTileFlowBehavior).FullName)
                {
                    dict[element.BehaviorType] = new DiagramTileElementFactory();
                }

                if (element.BehaviorType == typeof(Design.Flow.CoreSteps.Metro.TileReturnFlowBehavior).FullName)
                {
                    dict[element.BehaviorType] = new SimpleTileElementFactory();
                }

                if (element.BehaviorType == typeof(Design.Flow.CoreSteps.Tile.TileDataReturnFlowBehavior).FullName)
                {
                    dict[element.BehaviorType] = new SimpleTilePartElementFactory();
                }
                
                if (element.BehaviorType == typeof(Design.Flow.CoreSteps.Metro.TilesReturnFlowBehavior).FullName)
                {
                    dict[element.BehaviorType] = new SimpleTilesElementFactory();
                }
                
                if (element.BehaviorType == typeof(Design.Flow.CoreSteps.Tile.TilesDataReturnFlowBehavior).FullName)
                {
                    dict[element.BehaviorType] = new SimpleTilesPartElementFactory();
                }
            }
            return dict[element.BehaviorType];
        }
        
        /// <summary>
        /// Every public type implementing ITileElementFactory is instantiated with
        /// Activator.CreateInstance, so each needs a public parameterless constructor. Each call
        /// creates fresh instances that are not cached here.
        /// </summary>
        public static ITileElementFactory[] GetAllTileElementFactory(ElementType elementType)
        {
            List<ITileElementFactory> result = new List<ITileElementFactory>();
            Type[] factoryTypes = TypeUtilities.FindAllPublicTypes(typeof (ITileElementFactory));
            foreach (var factoryType in factoryTypes)
            {
                ITileElementFactory factory = Activator.CreateInstance(factoryType) as ITileElementFactory;
                // A factory is kept when any of its SupportedFor values equals the requested
                // element type.
                if (factory.SupportedFor.Any(s => s == elementType))
                {
                    result.Add(factory);
                }
            }
            return result.ToArray();
        }
    }
    
    
    /// <summary>
    /// Each factory below pairs one behavior type, through TypeFilter and the matching branch in
    /// GetFactory, with one control class and a configuration data key.
    /// </summary>
    public class TilesFormElementFactory : ITileElementFactory
    {
        public string Title => "Tile Form";
        public string ControlClassName => typeof(Design.Form.ComponentData.FormTilePart).FullName;

        /// <summary>
        /// The form's registration id is passed under "formId".
        /// </summary>
        public List<DataPair> GetConfigurationData(Folder folder, ElementRegistration element)
        {
            return new List<DataPair>()
            {
                new DataPair("formId", element.ComponentRegistrationId)
            };
        }

        public BaseElementRegistrationFilter TypeFilter
        {
            get
            {
                return new BehaviorTypeFilter(new string[] { typeof(TileFormBehavior).FullName });
            }
        }

        /// <summary>
        /// Only page elements can use this factory.
        /// </summary>
        public ElementType[] SupportedFor => new []{ElementType.PageElement};
    }
    
    public class DiagramTileElementFactory : ITileElementFactory
    {
        public string Title => "Diagram Tile";
        public string ControlClassName => typeof(DiagramTileViewPart).FullName;

        /// <summary>
        /// The flow registration id is passed under "businessFlowId".
        /// </summary>
        public List<DataPair> GetConfigurationData(Folder folder, ElementRegistration element)
        {
            return new List<DataPair>()
            {
                new DataPair("businessFlowId", element.ComponentRegistrationId)
            };
        }

        public BaseElementRegistrationFilter TypeFilter
        {
            get
            {
                return new BehaviorTypeFilter(new string[] { typeof(Design.Flow.DiagramTile.DiagramTileFlowBehavior).FullName });
            }
        }

        /// <summary>
        /// This is the only factory here that supports form and end-form elements as well as page
        /// elements.
        /// </summary>
        public ElementType[] SupportedFor => new[] {ElementType.PageElement, ElementType.FormElement, ElementType.EndFormElement};
    }
    
    public class SimpleTileElementFactory : ITileElementFactory
    {
        public string Title => "Simple Tile";
        /// <summary>
        /// It shares the title "Simple Tile" with SimpleTilePartElementFactory. The two differ in
        /// behavior type and control class, so toolbox labels differ only in the configuration
        /// name.
        /// </summary>
        public string ControlClassName => typeof(TilePart).FullName;

        public List<DataPair> GetConfigurationData(Folder folder, ElementRegistration element)
        {
            // The registration id is passed under "tileflowid", the same key used by the other
            // three Simple factories.
            return new List<DataPair>()
            {
                new DataPair("tileflowid", element.ComponentRegistrationId)
            };
        }

        public BaseElementRegistrationFilter TypeFilter
        {
            get
            {
                return new BehaviorTypeFilter(new string[] { typeof(Design.Flow.CoreSteps.Metro.TileReturnFlowBehavior).FullName });
            }
        }

        public ElementType[] SupportedFor => new[] { ElementType.PageElement };
    }
    
    public class SimpleTilePartElementFactory : ITileElementFactory
    {
        public string Title => "Simple Tile";
        /// <summary>
        /// The control is TilePagePart, which is also offered as the empty "Simple Tile" in
        /// GetEmptyTiles.
        /// </summary>
        public string ControlClassName => typeof(TilePagePart).FullName;

        public List<DataPair> GetConfigurationData(Folder folder, ElementRegistration element)
        {
            return new List<DataPair>()
            {
                new DataPair("tileflowid", element.ComponentRegistrationId)
            };
        }

        public BaseElementRegistrationFilter TypeFilter
        {
            get
            {
                return new BehaviorTypeFilter(new string[] { typeof(Design.Flow.CoreSteps.Tile.TileDataReturnFlowBehavior).FullName });
            }
        }

        public ElementType[] SupportedFor => new[] { ElementType.PageElement };
    }
    
    public class SimpleTilesElementFactory : ITileElementFactory
    {
        public string Title => "Simple Tiles";
        /// <summary>
        /// It shares the title "Simple Tiles" with SimpleTilesPartElementFactory, but uses the
        /// TilesPart control and the Metro behavior type.
        /// </summary>
        public string ControlClassName => typeof(TilesPart).FullName;

        public List<DataPair> GetConfigurationData(Folder folder, ElementRegistration element)
        {
            return new List<DataPair>()
            {
                new DataPair("tileflowid", element.ComponentRegistrationId)
            };
        }

        public BaseElementRegistrationFilter TypeFilter
        {
            get
            {
                return new BehaviorTypeFilter(new string[] { typeof(Design.Flow.CoreSteps.Metro.TilesReturnFlowBehavior).FullName });
            }
        }

        public ElementType[] SupportedFor => new[] { ElementType.PageElement };
    }
    
    public class SimpleTilesPartElementFactory : ITileElementFactory
    {
        public string Title => "Simple Tiles";
        /// <summary>
        /// The control is TilesPagePart, the same class that GetEmptyTiles offers as the empty
        /// "Simple Tiles".
        /// </summary>
        public string ControlClassName => typeof(TilesPagePart).FullName;

        public List<DataPair> GetConfigurationData(Folder folder, ElementRegistration element)
        {
            return new List<DataPair>()
            {
                new DataPair("tileflowid", element.ComponentRegistrationId)
            };
        }

        public BaseElementRegistrationFilter TypeFilter
        {
            get
            {
                return new BehaviorTypeFilter(new string[] { typeof(Design.Flow.CoreSteps.Tile.TilesDataReturnFlowBehavior).FullName });
            }
        }

        public ElementType[] SupportedFor => new[] { ElementType.PageElement };
    }
}
