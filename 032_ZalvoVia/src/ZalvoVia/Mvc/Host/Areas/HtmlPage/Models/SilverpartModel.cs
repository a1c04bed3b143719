/*
 * Builds the view models used to render page parts and dialogs as HTML. SilverpartModel works out
 * a part's display options: most nullable settings on the SilverPart win when set, and otherwise
 * the portal-wide default for the part's type applies. It then turns the results into CSS strings,
 * margins and reduced sizes. TabContainerControlHolder keeps lists of tab panel data per key in a
 * time-bound cache and rebuilds an entry from the page configuration when a lookup finds nothing.
 * The remaining classes carry dialog settings and supply report field descriptions, calculated
 * field names and image fields from a report design context.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using NorbeTix.UI.Controls;
using System.Linq;
using NorbeTix.UI.Forms;
using Welnotec.Designers.Forms.Containers;
using ZalvoVia.Mvc.Host.Helpers;
using Newtonsoft.Json;
using TorveNor;
using TorveNor.Design.Report.Matrix.IntersectionTemplate;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Services.Report;
using TorveNor.Utilities;
using ZalvoVia.Security;
using ZalvoVia.Mvc.Host.Areas.HtmlPage.Models;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Design.Report;
using System.Collections.Concurrent;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    /// <summary>
    /// Holds the resolved display options for one part along with the CSS fragments the view writes
    /// out. All of it is computed once in the constructor.
    /// </summary>
    public class SilverpartModel
    {
        /// <summary>
        /// Read only by GetTitle when the part uses a custom title. It stays null if the
        /// constructor receives null.
        /// </summary>
        private SilverlightComponentModel Model;
        private SilverPart SilverPart;

        /// <summary>
        /// Stays Base unless InitializeModel copies the part's own type.
        /// </summary>
        public SilverPartType SilverPartType = SilverPartType.Base;

        /// <summary>
        /// These CSS fragments are only appended to, by the constructor and SetStyling. style
        /// starts with overflow hidden and then gains the margin and any min/max size rules.
        /// </summary>
        public string style = "overflow:hidden;";
        public string sectionStyle = string.Empty;
        public string headerStyle = string.Empty;
        public string childStyle = string.Empty;

        /// <summary>
        /// These flags hold resolved values: the part's explicit setting, or else the portal
        /// default for its type. They stay false if no portal settings are available or the type
        /// matches none of the four checked.
        /// </summary>
        public bool HasDarkTheme;
        public bool ActionsAsIcons;
        public bool ShowShadow;
        public bool HideTitleBar;
        public bool ActionsOnTitlebar;
        public bool HasSmallTitlebar;
        public bool HideActionMenu;
        public bool IsClosable;
        public bool IsCollapsable;
        public bool IsCollapsed;
        public bool IsBorderVisible;
        public bool IsTransparent;
        public string Title;

        
        /// <summary>
        /// Filled by GetMargins from the portal settings for the part's type. They stay zero when
        /// no settings apply.
        /// </summary>
        public int VerticalInnerMargin;
        public int VerticalOuterMargin;
        public int HorizontalOuterMargin;
        public int HorizontalInnerMargin;
        /// <summary>
        /// Flags for the edges of the part that sit on the outer border of its container. The
        /// constructor always replaces this all-edges initial value with its argument.
        /// </summary>
        private SilverFormComponentPosition Position  = SilverFormComponentPosition.Left | SilverFormComponentPosition.Right | SilverFormComponentPosition.Top | SilverFormComponentPosition.Bottom;

        /// <summary>
        /// Copied from the part, then reduced in SetStyling by each positive margin applied to that
        /// axis.
        /// </summary>
        public double RequestedHeight;
        public double RequestedWidth;

        /// <summary>
        /// The order matters. The isForm height rule is added before SetStyling appends to
        /// sectionStyle, and SetStyling reads the flags and margins that InitializeModel has just
        /// resolved.
        /// </summary>
        public SilverpartModel(SilverlightComponentModel model, SilverPart silverPart, SilverFormComponentPosition position, bool isForm = false)
        {
            
            if (model != null)
            {
                Model = model;
            }
            Position = position;
            SilverPart = silverPart;
            if (isForm)
            {
                sectionStyle += "height:100%;";
            }
            InitializeModel();
            SetStyling();
        }

        /// <summary>
        /// Does nothing when the part is null. Title and the requested sizes are copied before the
        /// portal settings are fetched, so they survive the early return when no settings exist.
        /// </summary>
        void InitializeModel()
        {
            if (SilverPart != null)
            {

               SilverPartType  = SilverPart.SilverPartType;
                Title = SilverPart.Title;
                RequestedWidth = SilverPart.RequestedWidth;
                RequestedHeight = SilverPart.RequestedHeight;

                // Without portal settings, every flag keeps its default of false and every margin
                // stays zero.
                PortalSettings portalSettings = ServerCache.GetPortalSettings();
                if (portalSettings == null)
                    return;
                // Each setting below follows the same rule: a value set on the part wins;
                // otherwise the portal value for Base, Container, Child or Chromeless is used. Any
                // other type leaves the field false.
                if (!SilverPart.HasDarkTheme.HasValue)
                {
                    if (SilverPart.SilverPartType == SilverPartType.Base)
                        HasDarkTheme = portalSettings.SilverPartBaseHasDarkTheme;
                    else if (SilverPart.SilverPartType == SilverPartType.Container)
                        HasDarkTheme = portalSettings.SilverPartContainerHasDarkTheme;
                    else if (SilverPart.SilverPartType == SilverPartType.Child)
                        HasDarkTheme = portalSettings.SilverPartChildHasDarkTheme;
                    else if (SilverPart.SilverPartType == SilverPartType.Chromeless)
                        HasDarkTheme = portalSettings.SilverPartChromelessHasDarkTheme;
                }
                else
                {
                    HasDarkTheme = SilverPart.HasDarkTheme.Value;
                }


                if (!SilverPart.HideActionMenu.HasValue)
                {
                    if (SilverPart.SilverPartType == SilverPartType.Base)
                        HideActionMenu = portalSettings.SilverPartBaseHideActionMenu;
                    else if (SilverPart.SilverPartType == SilverPartType.Container)
                        HideActionMenu = portalSettings.SilverPartContainerHideActionMenu;
                    else if (SilverPart.SilverPartType == SilverPartType.Child)
                        HideActionMenu = portalSettings.SilverPartChildHideActionMenu;
                    else if (SilverPart.SilverPartType == SilverPartType.Chromeless)
                        HideActionMenu = portalSettings.SilverPartChromelessHideActionMenu;
                }
                else
                {
                    HideActionMenu = SilverPart.HideActionMenu.Value;
                }

                if (!SilverPart.ActionsAsIcons.HasValue)
                {
                    if (SilverPart.SilverPartType == SilverPartType.Base)
                        ActionsAsIcons = portalSettings.SilverPartBaseShowActionsAsIcons;
                    else if (SilverPart.SilverPartType == SilverPartType.Container)
                        ActionsAsIcons = portalSettings.SilverPartContainerShowActionsAsIcons;
                    else if (SilverPart.SilverPartType == SilverPartType.Child)
                        ActionsAsIcons = portalSettings.SilverPartChildShowActionsAsIcons;
                    else if (SilverPart.SilverPartType == SilverPartType.Chromeless)
                        ActionsAsIcons = portalSettings.SilverPartChromelessShowActionsAsIcons;
                }
                else
                {
                    ActionsAsIcons = SilverPart.ActionsAsIcons.Value;
                }
                if (!SilverPart.HideTitleBar.HasValue)
                {
                    if (SilverPart.SilverPartType == SilverPartType.Base)
                        HideTitleBar = portalSettings.SilverPartBaseHideHeader;
                    else if (SilverPart.SilverPartType == SilverPartType.Container)
                        HideTitleBar = portalSettings.SilverPartContainerHideHeader;
                    else if (SilverPart.SilverPartType == SilverPartType.Child)
                        HideTitleBar = portalSettings.SilverPartChildHideHeader;
                    else if (SilverPart.SilverPartType == SilverPartType.Chromeless)
                        HideTitleBar = portalSettings.SilverPartChromelessHideHeader;
                }
                else
                {
                    HideTitleBar = SilverPart.HideTitleBar.Value;
                }
                // The title is only resolved when the title bar is shown. GetTitle may replace the
                // part's title with a value from folder data.
                if (!HideTitleBar)
                {
                    Title = GetTitle();
                }
                if (!SilverPart.HasSmallTitleBar.HasValue)
                {
                    if (SilverPart.SilverPartType == SilverPartType.Base)
                        HasSmallTitlebar = portalSettings.SilverPartBaseSmallTitle;
                    else if (SilverPart.SilverPartType == SilverPartType.Container)
                        HasSmallTitlebar = portalSettings.SilverPartContainerSmallTitle;
                    else if (SilverPart.SilverPartType == SilverPartType.Child)
                        HasSmallTitlebar = portalSettings.SilverPartChildSmallTitle;
                    else if (SilverPart.SilverPartType == SilverPartType.Chromeless)
                        HasSmallTitlebar = portalSettings.SilverPartChromelessSmallTitle;
                }
                else
                {
                    HasSmallTitlebar = SilverPart.HasSmallTitleBar.Value;
                }
                
                if (!SilverPart.ActionsOnTitlebar.HasValue)
                {
                    if (SilverPart.SilverPartType == SilverPartType.Base)
                        ActionsOnTitlebar = portalSettings.SilverPartBaseShowActionsOnHeader;
                    else if (SilverPart.SilverPartType == SilverPartType.Container)
                        ActionsOnTitlebar = portalSettings.SilverPartContainerShowActionsOnHeader;
                    else if (SilverPart.SilverPartType == SilverPartType.Child)
                        ActionsOnTitlebar = portalSettings.SilverPartChildShowActionsOnHeader;
                    else if (SilverPart.SilverPartType == SilverPartType.Chromeless)
                        ActionsOnTitlebar = portalSettings.SilverPartChromelessShowActionsOnHeader;
                }
                else
                {
                    ActionsOnTitlebar = SilverPart.ActionsOnTitlebar.Value;
                }
                if (!SilverPart.IsSilverPartClosable.HasValue)
                {
                    if (SilverPart.SilverPartType == SilverPartType.Base)
                        IsClosable = portalSettings.SilverPartBaseIsClosable;
                    else if (SilverPart.SilverPartType == SilverPartType.Container)
                        IsClosable = portalSettings.SilverPartContainerIsClosable;
                    else if (SilverPart.SilverPartType == SilverPartType.Child)
                        IsClosable = portalSettings.SilverPartChildIsClosable;
                    else if (SilverPart.SilverPartType == SilverPartType.Chromeless)
                        IsClosable = portalSettings.SilverPartChromelessIsClosable;
                }
                else
                {
                    IsClosable = SilverPart.IsSilverPartClosable.Value;
                }
                if (!SilverPart.IsSilverPartCollapsable.HasValue)
                {
                    if (SilverPart.SilverPartType == SilverPartType.Base)
                        IsCollapsable = portalSettings.SilverPartBaseIsCollapsable;
                    else if (SilverPart.SilverPartType == SilverPartType.Container)
                        IsCollapsable = portalSettings.SilverPartContainerIsCollapsable;
                    else if (SilverPart.SilverPartType == SilverPartType.Child)
                        IsCollapsable = portalSettings.SilverPartChildIsCollapsable;
                    else if (SilverPart.SilverPartType == SilverPartType.Chromeless)
                        IsCollapsable = portalSettings.SilverPartChromelessIsCollapsable;
                }
                else
                {
                    IsCollapsable = SilverPart.IsSilverPartCollapsable.Value;
                }
                // IsCollapsed has no portal fallback and is taken from the part as it is.
                IsCollapsed = SilverPart.IsCollapsed;
                if (!SilverPart.IsTransparent.HasValue)
                {
                    if (SilverPart.SilverPartType == SilverPartType.Base)
                        IsTransparent = portalSettings.SilverPartBaseIsTransparent;
                    else if (SilverPart.SilverPartType == SilverPartType.Container)
                        IsTransparent = portalSettings.SilverPartContainerIsTransparent;
                    else if (SilverPart.SilverPartType == SilverPartType.Child)
                        IsTransparent = portalSettings.SilverPartChildIsTransparent;
                    else if (SilverPart.SilverPartType == SilverPartType.Chromeless)
                        IsTransparent = portalSettings.SilverPartChromelessIsTransparent;
                }
                else
                {
                    IsTransparent = SilverPart.IsTransparent.Value;
                }
                // The settings already fetched are passed in, so GetMargins does not read the
                // server cache again.
                GetMargins(SilverPart, portalSettings, out VerticalInnerMargin, out VerticalOuterMargin, out HorizontalOuterMargin, out HorizontalInnerMargin);
                

            }
        }

        /// <summary>
        /// This method is static, so margins can be resolved without building a model. All four
        /// outputs are zeroed first, which leaves them at zero when the part is null, no settings
        /// exist or the type matches none of the four branches. A null portalSetting falls back to
        /// ServerCache. For example, a Base part with SilverPartBaseVerticalMarginAtBorder 10 gets
        /// verticalOuterMargin 10.
        /// </summary>
        public static void GetMargins(SilverPart silverPart, PortalSettings portalSetting, out int verticalInnerMargin, out int verticalOuterMargin, out int horizontalOuterMargin, out int horizontalInnerMargin)
        {
            PortalSettings portal;
            horizontalOuterMargin = verticalOuterMargin = horizontalInnerMargin = verticalInnerMargin = 0;
            if (portalSetting == null)
            {
                portal = ServerCache.GetPortalSettings();
            }
            else
            {
                portal = portalSetting;
            }
            if (silverPart != null && portal != null)
            {
                if (silverPart.SilverPartType == SilverPartType.Base)
                {
                    verticalOuterMargin = portal.SilverPartBaseVerticalMarginAtBorder;
                    horizontalOuterMargin = portal.SilverPartBaseHorizontalMarginAtBorder;
                    verticalInnerMargin = portal.SilverPartBaseVerticalMarginInside;
                    horizontalInnerMargin = portal.SilverPartBaseHorizontalMarginInside;
                }
                else if (silverPart.SilverPartType == SilverPartType.Container)
                {
                    verticalOuterMargin = portal.SilverPartContainerVerticalMarginAtBorder;
                    horizontalOuterMargin = portal.SilverPartContainerHorizontalMarginAtBorder;
                    verticalInnerMargin = portal.SilverPartContainerVerticalMarginInside;
                    horizontalInnerMargin = portal.SilverPartContainerHorizontalMarginInside;
                }
                else if (silverPart.SilverPartType == SilverPartType.Child)
                {
                    verticalOuterMargin = portal.SilverPartChildVerticalMarginAtBorder;
                    horizontalOuterMargin = portal.SilverPartChildHorizontalMarginAtBorder;
                    verticalInnerMargin = portal.SilverPartChildVerticalMarginInside;
                    horizontalInnerMargin = portal.SilverPartChildHorizontalMarginInside;
                }
                else if (silverPart.SilverPartType == SilverPartType.Chromeless)
                {
                    verticalOuterMargin = portal.SilverPartChromelessVerticalMarginAtBorder;
                    horizontalOuterMargin = portal.SilverPartChromelessHorizontalMarginAtBorder;
                    verticalInnerMargin = portal.SilverPartChromelessVerticalMarginInside;
                    horizontalInnerMargin = portal.SilverPartChromelessHorizontalMarginInside;
                }
            }
        }

        /// <summary>
        /// Builds the header, section and child CSS and the outer margin from the values
        /// InitializeModel resolved, then shrinks the requested size by those margins.
        /// </summary>
        private void SetStyling()
        {
            // A hidden title bar is collapsed to zero height and not displayed. A visible one is
            // 19px high (max 30px) when small and 27px high (max 40px) otherwise.
            if (HideTitleBar)
            {
              
                headerStyle += "height:0px;line-height: 0px;font-size: 0px;display:none;";
            }
            else
            {
             
                if (HasSmallTitlebar)
                {
                    headerStyle += "height:19px;max-height:30px;";
                }
                else
                {
                    headerStyle += "height:27px;max-height:40px;";
                }
            }

            // A transparent part only changes the section background. Otherwise the header and
            // child areas get grey for Container and Chromeless types and white for every other
            // type.
            if (IsTransparent)
            {
                sectionStyle += "background:transparent;";
            }
            else
            {
                if (SilverPart.SilverPartType == SilverPartType.Container || SilverPart.SilverPartType == SilverPartType.Chromeless)
                {
                    headerStyle += "background:#D1D1D1;";
                    childStyle += "background:#D1D1D1;";

                }
                else
                {
                    headerStyle += "background: White;";
                    childStyle += "background: White;";

                }
            }
            // Each edge takes the outer margin when Position includes that edge and the inner
            // margin otherwise. For example, Position Top|Left with vertical outer 8, vertical
            // inner 4, horizontal outer 6 and horizontal inner 3 gives Top 8, Bottom 4, Left 6,
            // Right 3.
            var margin = new Margin
            {
                Top = (SilverFormComponentPosition.Top & Position) == SilverFormComponentPosition.Top ? VerticalOuterMargin : VerticalInnerMargin,
                Bottom = (SilverFormComponentPosition.Bottom & Position) == SilverFormComponentPosition.Bottom ? VerticalOuterMargin : VerticalInnerMargin,
                Left = (SilverFormComponentPosition.Left & Position) == SilverFormComponentPosition.Left ? HorizontalOuterMargin : HorizontalInnerMargin,
                Right = (SilverFormComponentPosition.Right & Position) == SilverFormComponentPosition.Right ? HorizontalOuterMargin : HorizontalInnerMargin



            };
            // The margins are taken out of the requested size so that the part plus its margins
            // fits. Continuing the example, height 300 becomes 300-8-4=288 and width 200 becomes
            // 200-3-6=191. Zero or negative margins are not subtracted.
            if (margin.Top > 0d)
            {
                RequestedHeight -= margin.Top;

            }
            if (margin.Bottom > 0d)
            {
                RequestedHeight -= margin.Bottom;

            }
            if (margin.Right > 0d)
            {
                RequestedWidth -= margin.Right;

            }
            if (margin.Left > 0d)
            {
                RequestedWidth -= margin.Left;

            }
            // CSS shorthand order is top, right, bottom, left, which is why Right comes second
            // here.
            style += string.Format("margin:{0}px {1}px {2}px {3}px;", margin.Top, margin.Right, margin.Bottom, margin.Left);


            // Min and max size rules are written only when the part asks for them, each pair taken
            // straight from the part's requested values.
            if (SilverPart.SetMinSize)
            {
                style += string.Format("min-height:{0}px;min-width:{1}px;", SilverPart.RequestedMinHeight , SilverPart.RequestedMinWidth  );

            }
            if (SilverPart.SetMaxSize)
            {
                style += string.Format("max-height:{0}px;max-width:{1}px;", SilverPart.RequestedMaxHeight, SilverPart.RequestedMaxWidth);

            }

        }

        /// <summary>
        /// Starts from the part's own title. With UseCustomTitle and a FolderId, it looks up the
        /// session's folder view data and takes the first DataPair whose Name equals
        /// FolderDataName. Its OutputValue replaces the title only if it is a string.
        /// </summary>
        string GetTitle()
        {
            var currentTitle = SilverPart.Title;
            if (SilverPart.UseCustomTitle)
            {
                // A null FolderId skips the lookup and keeps the part's title.
                if ((string)Model.FolderId != null)
                {
                    var folderViewData = SessionSpecificCache.GetFolderViewData((string)Model.FolderId);

                    DataPair[] folderData = folderViewData.FolderData;
                    object data = null;
                    DataPair matchingData = folderData.FirstOrDefault(pair => pair.Name == SilverPart.FolderDataName);
                    if (matchingData != null)
                    {
                        // The as-cast turns a non-string output into null, so the title falls back
                        // to the part's own.
                        data = matchingData.OutputValue as string;
                    }
                    if (data != null)
                        currentTitle = data as string;
                }
            }
            return currentTitle;
        }

        /// <summary>
        /// Returns a new dictionary on every call that holds only the four resolved margins, under
        /// camel-case keys.
        /// </summary>
        public Dictionary<string, object> GetClientOptions()
        {
            var clientOptions = new Dictionary<string, object>();
            clientOptions["horizontalInnerMargin"] = HorizontalInnerMargin;
            clientOptions["horizontalOuterMargin"] = HorizontalOuterMargin;
            clientOptions["verticalInnerMargin"] = VerticalInnerMargin;
            clientOptions["verticalOuterMargin"] = VerticalOuterMargin;

            return clientOptions;
        }

    }

    /// <summary>
    /// A static, process-wide store of tab panel data. Its keys use the comma-separated Key format,
    /// and a missing entry is rebuilt by RefreshCache when GetPanelData asks for it.
    /// </summary>
    public static class TabContainerControlHolder
    {
        /// <summary>
        /// Created once for the whole process with two five-minute spans passed to TimeBoundCache.
        /// </summary>
        readonly static TimeBoundCache<string, List<TabContainerControlPanelData>> TabContainerControlDataDictionary = new TimeBoundCache<string, List<TabContainerControlPanelData>>(TimeSpan.FromMinutes(5), TimeSpan.FromMinutes(5));

        /// <summary>
        /// Appends to any list already stored under the key rather than replacing it, so storing
        /// twice under one key keeps both batches. A null list stores nothing and returns false.
        /// </summary>
        public static bool Store(string key, List<TabContainerControlPanelData> tabContainerControlPanelDatas)
        {
            if (tabContainerControlPanelDatas == null)
            {
                return false;
            }

            // The shown code treats a missing entry as null when read by the indexer, and creates
            // an empty list for it.
            if (TabContainerControlDataDictionary[key] == null)
            {
                TabContainerControlDataDictionary[key] = new List<TabContainerControlPanelData>();
            }

            TabContainerControlDataDictionary[key].AddRange(tabContainerControlPanelDatas);

            return true;
        }

        /// <summary>
        /// Parses the key and loads the page configuration cached for the user under its
        /// ConfigurationBusId. It then searches the root and its descendants for the component
        /// whose id string equals ComponentId, and throws if none matches. The typed model is built
        /// by reflection over the component's runtime type, and its tab children are stored as
        /// panel data. Nothing is stored when no matching constructor exists.
        /// </summary>
        public static void RefreshCache(string key)
        {
            Key keyData = new Key(key);
            SilverlightPageViewModel pageViewModel = UserSpecificCache.GetPageConfigurationData(keyData.ConfigurationBusId);
            
            // Ids are compared as strings, so ComponentId must match ComponentId.ToString()
            // exactly.
            var tabContainer = pageViewModel.Root.GetChildrenAndSelf().FirstOrDefault(s=>s.ComponentId.ToString()==keyData.ComponentId);
            if (tabContainer == null) throw new Exception("Componet not found by id " + keyData.ComponentId);
            var type = typeof(TypedSilverlightComponentModel<>).MakeGenericType(tabContainer.GetType());
            var constructor = type.GetConstructor(new[] {tabContainer.GetType(),typeof(SilverlightComponentModel)});
            if (constructor != null)
            {
                // The cast succeeds only when the component's runtime type is SilverTabContainer.
                // The parent model argument is passed as null.
                var model = (TypedSilverlightComponentModel<SilverTabContainer>) constructor.Invoke(new object[]{tabContainer,null});
                Store(key, model.ToPanelData()
                    .ToList());
            }

        }

        /// <summary>
        /// An extension method that maps the container's tab children to panel data, each keeping
        /// this model as its parent. A null predicate keeps every child. The sequence is lazy until
        /// enumerated, which is why RefreshCache calls ToList before storing.
        /// </summary>
        public static IEnumerable<TabContainerControlPanelData> ToPanelData(
            this TypedSilverlightComponentModel<SilverTabContainer> model, Func<SilverTabChildInfo, bool> predicate = null)
        {
            if(predicate==null)
            {
                predicate = info => true;
            }
            return model.TypedComponent.Children.Where(predicate)
                .Select(s => new TabContainerControlPanelData(model, s));
        }

        /// <summary>
        /// Returns false only if the cache throws while removing. Removing a key that is absent
        /// still returns true unless the cache throws.
        /// </summary>
        public static bool Remove(string key)
        {
            try
            {
                TabContainerControlDataDictionary.Remove(key);
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Blank arguments throw. On a cache miss the entry is rebuilt through RefreshCache before
        /// searching. Panel ids have the form PANEL_ID_PREFIX followed by the tab id, and null is
        /// returned when no panel matches.
        /// </summary>
        public static TabContainerControlPanelData GetPanelData(string key, string panelId)
        {
            if (String.IsNullOrWhiteSpace(key))
            {
                throw new ArgumentNullException("key");
            }

            if (String.IsNullOrWhiteSpace(panelId))
            {
                throw new ArgumentNullException("panelId");
            }

            if (TabContainerControlDataDictionary[key] == null)
            {
                RefreshCache(key);
            }
            return TabContainerControlDataDictionary[key].FirstOrDefault(t => t.TabPanelId == panelId);
        }

        /// <summary>
        /// Unlike GetPanelData, this never rebuilds the cache. A blank id, a missing entry or any
        /// exception gives null.
        /// </summary>
        public static List<TabContainerControlPanelData> GetData(string componentId)
        {
            try
            {
                if (String.IsNullOrWhiteSpace(componentId))
                {
                    return null;
                }

                if (TabContainerControlDataDictionary[componentId] == null)
                {
                    return null;
                }

                return TabContainerControlDataDictionary[componentId];
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// The key's text form is "instanceId,componentId,configurationBusId", the same layout
        /// ToString writes. For example, "a,b,c" parses to InstanceId a, ComponentId b,
        /// ConfigurationBusId c.
        /// </summary>
        public class Key
        {
            public Key(string key)
            {
                // A blank string, or one with fewer than three parts, leaves all three properties
                // null. Parts after the third are ignored.
                if (String.IsNullOrWhiteSpace(key)) return;

                var keys = key.Split(Key.SEPRATOR);

                if (keys.Length > 2)
                {
                    InstanceId = keys[0];
                    ComponentId = keys[1];
                    ConfigurationBusId = keys[2];
                }
            }

            const char SEPRATOR = ',';

            public Key(string instanceId, string componentId, string configurationBusId)
            {
                InstanceId = instanceId;
                ComponentId = componentId;
                ConfigurationBusId = configurationBusId;
            }

            public String ConfigurationBusId
            {
                get;
                set;
            }

            public String ComponentId
            {
                get;
                set;
            }

            public String InstanceId
            {
                get;
                set;
            }

            public override string ToString()
            {
                return String.Format("{0},{1},{2}", InstanceId, ComponentId, ConfigurationBusId);
            }
        }
    }

    /// <summary>
    /// Links one tab child to the container model it came from. Its id is what GetPanelData
    /// searches by.
    /// </summary>
    public class TabContainerControlPanelData
    {
        public const string PANEL_ID_PREFIX = "tabs_content_container_panel";

        public TabContainerControlPanelData(SilverlightComponentModel parentModel, SilverTabChildInfo component)
        {
            ParentModel = parentModel;
            Component = component;
            // For example, a TabId of 3 gives "tabs_content_container_panel3".
            TabPanelId = PANEL_ID_PREFIX + Component.TabId;
        }

        public String TabPanelId
        {
            get;
            set;
        }

        public SilverTabChildInfo Component
        {
            get;
            set;
        }

        public SilverlightComponentModel ParentModel
        {
            get;
            set;
        }

    }

    /// <summary>
    /// Settings for the table template edit dialog. The size defaults to 640 by 500 in the
    /// constructor and WindowId is a fixed string.
    /// </summary>
    public class EditTableTemplateDialogModel
    {
        public EditTableTemplateDialogModel()
        {
            DefaultWindowSize = new Size(640, 500);
        }

        public Size DefaultWindowSize
        {
            get;
            set;
        }

        public TableTemplate TableTemplate
        {
            get;
            set;
        }

        public IMergeDataLoader DataLoader
        {
            get;
            set;
        }

        public IMergeDataLoader ImagesDataLoader
        {
            get;
            set;
        }

        public String OnOkButtonClick
        {
            get;
            set;
        }

        public String OnCancelButtonClick
        {
            get;
            set;
        }

        public String WindowId
        {
            get { return "EditTableTemplateDialog"; }
        }

        public String WindowTitle
        {
            get;
            set;
        }
    }

    /// <summary>
    /// Supplies data descriptions from the report service for the context's ReportContextID and a
    /// given path, using the current user's context. The parameterless constructor leaves the
    /// context null.
    /// </summary>
    public class ReportFieldsMergeDataLoader : AbstractDataDescriptionsLoader
    {
        DesignReportContext context;

        protected DesignReportContext Context
        {
            get { return context; }
        }

        public ReportFieldsMergeDataLoader() { }

        public ReportFieldsMergeDataLoader(DesignReportContext context)
        {
            this.context = context;
        }

        /// <summary>
        /// Always reports loading as asynchronous.
        /// </summary>
        public override bool IsLoadingAsync
        {
            get
            {
                return true;
            }
        }

        public override DataDescription[] LoadDataDescriptions(string path)
        {
            return ServiceHolder.ReportService.GetDataDescriptions(ContextHolder.GetCurrentUserContext(), context.ReportContextID, path).ToArray();
        }

        /// <summary>
        /// True only when the context's AvailableFields contains a field with this exact name. A
        /// null context or null field list gives false.
        /// </summary>
        internal virtual bool HasField(string fieldName)
        {
            if (context != null)
            {
                if (context.AvailableFields != null && context.AvailableFields.Any(s => s.FieldName == fieldName)) return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Extends the field loader with the inline fields of the context's preview, used as calculated
    /// data.
    /// </summary>
    public class ReportFieldsCalcMergeDataLoader : ReportFieldsMergeDataLoader, IMergeCalculatedDataLoader
    {
        public ReportFieldsCalcMergeDataLoader(DesignReportContext context) : base(context) { }

        /// <summary>
        /// Returns the names of the preview's inline fields, or an empty array if the context,
        /// preview or field list is missing. With RestrictTypes on, only fields whose native type
        /// full name passes IsTypeAllowed are kept.
        /// </summary>
        public String[] LoadCalculateData()
        {
            if (Context != null && Context.Preview != null && Context.Preview.InlineFields != null)
            {
                ReportFieldInfo[] fields = Context.Preview.InlineFields;
                if (RestrictTypes && !fields.IsEmpty()) fields = fields.Where(f => IsTypeAllowed(f.DecisionsType.ToNativeType().FullName)).ToArray();

                return fields.Select(f => f.FieldName).ToArray();
            }
            else return new String[0];
        }

        /// <summary>
        /// Checks the available fields first and then the preview's inline fields, so a name found
        /// in either counts.
        /// </summary>
        internal override bool HasField(string fieldName)
        {
            if (base.HasField(fieldName)) return true;

            if (Context != null)
            {
                if (Context.Preview != null && Context.Preview.InlineFields != null && Context.Preview.InlineFields.Any(c => c.FieldName == fieldName)) return true;
            }
            return false;
        }

        /// <summary>
        /// Prefers the base label. When it is blank, the display name of the inline field whose
        /// FieldName equals the path is used, and null is returned if neither exists.
        /// </summary>
        public override string GetLabel(string path)
        {
            string label = base.GetLabel(path);
            if (!String.IsNullOrWhiteSpace(label)) return label;
            else
            {
                if (Context != null && Context.Preview != null && Context.Preview.InlineFields != null)
                {
                    ReportFieldInfo field = Context.Preview.InlineFields.FirstOrDefault(f => f.FieldName == path);
                    if (field != null) return field.DisplayName;
                }
                return null;
            }
        }
    }

    /// <summary>
    /// Turns on type restriction with ReportImageData as the only allowed type, so
    /// LoadCalculateData returns only inline fields of that type.
    /// </summary>
    public class ReportImagesDataLoader : ReportFieldsCalcMergeDataLoader
    {
        public ReportImagesDataLoader(DesignReportContext context)
            : base(context)
        {
            RestrictTypes = true;
            AllowedTypes = new string[] { typeof(ReportImageData).FullName };
        }
    }
}
