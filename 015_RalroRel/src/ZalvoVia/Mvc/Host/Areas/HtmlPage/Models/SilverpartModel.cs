/*
 * Turns a page part's settings into what the HTML view renders: display flags, a title, a
 * requested size, inline CSS strings and a JSON options blob for the client control. The
 * constructor runs InitializeModel and then SetStyling, and the order matters. InitializeModel
 * takes each flag from the part's own nullable value, or, when that is null, from the portal
 * default for the part's type, and it loads the margins. SetStyling then turns those flags and
 * margins into header heights, backgrounds and margin CSS, shrinking RequestedWidth and
 * RequestedHeight by the margins. Position tells which container edges the part touches, and so
 * whether outer or inner margins apply on each side. GetSerializedOptions is called separately and
 * reads the margins and the model's design mode.
 */
using NorbeTix.UI.Controls;
using NorbeTix.UI.Forms;
using RalroRel.Overrides;
using System;
using System.Collections.Generic;
using Welnotec.Designers.Flows.Executioner;
using TorveNor;
using Welnotec.Components.Page;
using TorveNor.Design.Form.ComponentData;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.Utilities;
using Newtonsoft.Json;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    public class SilverpartModel
    {
        /// <summary>
        /// Assigned only for a non-null model. GetSerializedOptions dereferences it, so that method
        /// needs a model.
        /// </summary>
        private SilverlightComponentModel Model;
        private SilverPart SilverPart;
        public SilverPartType SilverPartType;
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
        /// Margins in pixels, filled from portal settings by part type. The outer ones apply on
        /// sides whose edge flag is set in Position, and the inner ones on the other sides.
        /// </summary>
        public int VerticalInnerMargin;
        public int VerticalOuterMargin;
        public int HorizontalOuterMargin;
        public int HorizontalInnerMargin;
        /// <summary>
        /// These start as the part's requested size and are reduced by positive margins in
        /// SetStyling. After construction they hold the space left inside the margins.
        /// </summary>
        public double RequestedHeight = 0;
        public double RequestedWidth = 0;
        /// <summary>
        /// When this is null, InitializeModel stops early and every flag and margin keeps its
        /// default of false or 0.
        /// </summary>
        private readonly PortalSettings portalSettings = null;
        
        /// <summary>
        /// Inline style of the outer element. SetStyling appends margin rules and min/max size
        /// rules after overflow:hidden.
        /// </summary>
        public string style = "overflow:hidden;";

        /// <summary>
        /// Receives height:100% for forms and, for transparent parts, a transparent background.
        /// </summary>
        public string sectionStyle = string.Empty;

        /// <summary>
        /// Receives the title bar height rule and, for non-transparent parts, its background.
        /// </summary>
        public string headerStyle = string.Empty;
        
        /// <summary>
        /// Content background; it stays empty for transparent parts.
        /// </summary>
        public string childStyle = string.Empty;

        /// <summary>
        /// Edge flags combine with |. The default of all four edges is replaced by the
        /// constructor's argument.
        /// </summary>
        private SilverFormComponentPosition Position = SilverFormComponentPosition.Left | SilverFormComponentPosition.Right | SilverFormComponentPosition.Top | SilverFormComponentPosition.Bottom;

        /// <summary>
        /// silverPart must not be null, because InitializeModel skips a null part but SetStyling
        /// reads its members. The form height rule is added before SetStyling appends to
        /// sectionStyle, so a transparent form gets "height:100%;background:transparent;".
        /// </summary>
        public SilverpartModel(SilverlightComponentModel model, SilverPart silverPart, 
            SilverFormComponentPosition position, PortalSettings portalSettings, bool isForm = false)
        {
            if (model != null)
            {
                this.Model = model;
            }
            this.Position = position;
            this.SilverPart = silverPart;
            this.portalSettings = portalSettings;
            if (isForm)
            {
                sectionStyle += "height:100%;";
            }
            this.InitializeModel();
            this.SetStyling();
        }

        /// <summary>
        /// Each flag follows one rule: the part's own value wins, and null falls back to the portal
        /// setting for the part's type. A type outside the four listed leaves the flag false. For
        /// example, HideTitleBar null on a Child part with SilverPartChildHideHeader true gives
        /// HideTitleBar true.
        /// </summary>
        private void InitializeModel()
        {
            if(SilverPart != null)
            {
                this.SilverPartType = this.SilverPart.SilverPartType;
                this.Title = this.SilverPart.Title;
                this.RequestedWidth = SilverPart.RequestedWidth;
                this.RequestedHeight = SilverPart.RequestedHeight;

                // Only the type, title and requested size are set in that case. SetStyling then
                // works with all flags false and margins 0, which gives a normal header and a
                // white or grey background.
                if (portalSettings == null)
                    return; // we need it later on anyway

                // have dark theme
                if(SilverPart.HasDarkTheme == null)
                {
                    if(SilverPart.SilverPartType == SilverPartType.BaseContent)
                    {
                        this.HasDarkTheme = portalSettings.SilverPartBaseHasDarkTheme;
                    }
                    else if (SilverPart.SilverPartType == SilverPartType.Container)
                    {
                        this.HasDarkTheme = portalSettings.SilverPartContainerHasDarkTheme;
                    }
                    else if (SilverPart.SilverPartType == SilverPartType.Child)
                    {
                        this.HasDarkTheme = portalSettings.SilverPartChildHasDarkTheme;
                    }
                    else if (SilverPart.SilverPartType == SilverPartType.Chromeless)
                    {
                        this.HasDarkTheme = portalSettings.SilverPartChromelessHasDarkTheme;
                    }
                }
                else
                {
                    this.HasDarkTheme = SilverPart.HasDarkTheme.Value;
                }

                // hide actionmenu
                if (SilverPart.HideActionMenu == null)
                {
                    if (SilverPart.SilverPartType == SilverPartType.BaseContent)
                    {
                        this.HideActionMenu = portalSettings.SilverPartBaseHideActionMenu;
                    }
                    else if (SilverPart.SilverPartType == SilverPartType.Container)
                    {
                        this.HideActionMenu = portalSettings.SilverPartContainerHideActionMenu;
                    }
                    else if (SilverPart.SilverPartType == SilverPartType.Child)
                    {
                        this.HideActionMenu = portalSettings.SilverPartChildHideActionMenu;
                    }
                    else if (SilverPart.SilverPartType == SilverPartType.Chromeless)
                    {
                        this.HideActionMenu = portalSettings.SilverPartChromelessHideActionMenu;
                    }
                }
                else
                {
                    this.HideActionMenu = SilverPart.HideActionMenu.Value;
                }
                
                // actions as icons
                if (SilverPart.ActionsAsIcons == null)
                {
                    if (SilverPart.SilverPartType == SilverPartType.BaseContent)
                    {
                        this.ActionsAsIcons = portalSettings.SilverPartBaseShowActionsAsIcons;
                    }
                    else if (SilverPart.SilverPartType == SilverPartType.Container)
                    {
                        this.ActionsAsIcons = portalSettings.SilverPartContainerShowActionsAsIcons;
                    }
                    else if (SilverPart.SilverPartType == SilverPartType.Child)
                    {
                        this.ActionsAsIcons = portalSettings.SilverPartChildShowActionsAsIcons;
                    }
                    else if (SilverPart.SilverPartType == SilverPartType.Chromeless)
                    {
                        this.ActionsAsIcons = portalSettings.SilverPartChromelessShowActionsAsIcons;
                    }
                }
                else
                {
                    this.ActionsAsIcons = SilverPart.ActionsAsIcons.Value;
                }
                
                // title bar visisble
                if (SilverPart.HideTitleBar == null)
                {
                    if (SilverPart.SilverPartType == SilverPartType.BaseContent)
                    {
                        this.HideTitleBar = portalSettings.SilverPartBaseHideHeader;
                    }
                    else if (SilverPart.SilverPartType == SilverPartType.Container)
                    {
                        this.HideTitleBar = portalSettings.SilverPartContainerHideHeader;
                    }
                    else if (SilverPart.SilverPartType == SilverPartType.Child)
                    {
                        this.HideTitleBar = portalSettings.SilverPartChildHideHeader;
                    }
                    else if (SilverPart.SilverPartType == SilverPartType.Chromeless)
                    {
                        this.HideTitleBar = portalSettings.SilverPartChromelessHideHeader;
                    }
                }
                else
                {
                    this.HideTitleBar = SilverPart.HideTitleBar.Value;
                }

                if(HideTitleBar == false)
                {
                    this.Title = this.GetTitle();
                }
                
                // small title bar
                if (SilverPart.HasSmallTitleBar == null)
                {
                    if (SilverPart.SilverPartType == SilverPartType.BaseContent)
                    {
                        this.HasSmallTitlebar = portalSettings.SilverPartBaseSmallTitle;
                    }
                    else if (SilverPart.SilverPartType == SilverPartType.Container)
                    {
                        this.HasSmallTitlebar = portalSettings.SilverPartContainerSmallTitle;
                    }
                    else if (SilverPart.SilverPartType == SilverPartType.Child)
                    {
                        this.HasSmallTitlebar = portalSettings.SilverPartChildSmallTitle;
                    }
                    else if (SilverPart.SilverPartType == SilverPartType.Chromeless)
                    {
                        this.HasSmallTitlebar = portalSettings.SilverPartChromelessSmallTitle;
                    }
                }
                else
                {
                    this.HasSmallTitlebar = SilverPart.HasSmallTitleBar.Value;
                }
                
                // actions on titlebar
                if (SilverPart.ActionsOnTitlebar == null)
                {
                    if (SilverPart.SilverPartType == SilverPartType.BaseContent)
                    {
                        this.ActionsOnTitlebar = portalSettings.SilverPartBaseShowActionsOnHeader;
                    }
                    else if (SilverPart.SilverPartType == SilverPartType.Container)
                    {
                        this.ActionsOnTitlebar = portalSettings.SilverPartContainerShowActionsOnHeader;
                    }
                    else if (SilverPart.SilverPartType == SilverPartType.Child)
                    {
                        this.ActionsOnTitlebar = portalSettings.SilverPartChildShowActionsOnHeader;
                    }
                    else if (SilverPart.SilverPartType == SilverPartType.Chromeless)
                    {
                        this.ActionsOnTitlebar = portalSettings.SilverPartChromelessShowActionsOnHeader;
                    }
                }
                else
                {
                    this.ActionsOnTitlebar = SilverPart.ActionsOnTitlebar.Value;
                }
                
                // is closable
                if (SilverPart.IsSilverPartClosable == null)
                {
                    if (SilverPart.SilverPartType == SilverPartType.BaseContent)
                    {
                        this.IsClosable = portalSettings.SilverPartBaseIsClosable;
                    }
                    else if (SilverPart.SilverPartType == SilverPartType.Container)
                    {
                        this.IsClosable = portalSettings.SilverPartContainerIsClosable;
                    }
                    else if (SilverPart.SilverPartType == SilverPartType.Child)
                    {
                        this.IsClosable = portalSettings.SilverPartChildIsClosable;
                    }
                    else if (SilverPart.SilverPartType == SilverPartType.Chromeless)
                    {
                        this.IsClosable = portalSettings.SilverPartChromelessIsClosable;
                    }
                }
                else
                {
                    this.IsClosable = SilverPart.IsSilverPartClosable.Value;
                }
                
                // is collapsable
                if (SilverPart.IsSilverPartCollapsable == null)
                {
                    if (SilverPart.SilverPartType == SilverPartType.BaseContent)
                    {
                        this.IsCollapsable = portalSettings.SilverPartBaseIsCollapsable;
                    }
                    else if (SilverPart.SilverPartType == SilverPartType.Container)
                    {
                        this.IsCollapsable = portalSettings.SilverPartContainerIsCollapsable;
                    }
                    else if (SilverPart.SilverPartType == SilverPartType.Child)
                    {
                        this.IsCollapsable = portalSettings.SilverPartChildIsCollapsable;
                    }
                    else if (SilverPart.SilverPartType == SilverPartType.Chromeless)
                    {
                        this.IsCollapsable = portalSettings.SilverPartChromelessIsCollapsable;
                    }
                }
                else
                {
                    this.IsCollapsable = SilverPart.IsSilverPartCollapsable.Value;
                }
                
                // is collapsed
                this.IsCollapsed = SilverPart.IsCollapsed;
                
                // is transparent
                if (SilverPart.IsTransparent == null)
                {
                    if (SilverPart.SilverPartType == SilverPartType.BaseContent)
                    {
                        this.IsTransparent = portalSettings.SilverPartBaseIsTransparent;
                    }
                    else if (SilverPart.SilverPartType == SilverPartType.Container)
                    {
                        this.IsTransparent = portalSettings.SilverPartContainerIsTransparent;
                    }
                    else if (SilverPart.SilverPartType == SilverPartType.Child)
                    {
                        this.IsTransparent = portalSettings.SilverPartChildIsTransparent;
                    }
                    else if (SilverPart.SilverPartType == SilverPartType.Chromeless)
                    {
                        this.IsTransparent = portalSettings.SilverPartChromelessIsTransparent;
                    }
                }
                else
                {
                    this.IsTransparent = SilverPart.IsTransparent.Value;
                }
                
                // margin
                SetMarginsFromPortalSettings(SilverPart);
            }
        }
    
        /// <summary>
        /// Copies the four margins for the part's type from portal settings. When the part ignores
        /// portal margins, portal settings are missing or the type is none of the four, the fields
        /// keep their current values, which are 0 unless set before.
        /// </summary>
        [Obsolete("these margins are not used anymore, margins defined at grid/stack should be used instead")]
        public void SetMarginsFromPortalSettings(SilverPart silverPart)
        {
            if (silverPart != null)
            {
                if (!silverPart.IgnorePortalSettingsForMargin && portalSettings != null)
                {
                    if (silverPart.SilverPartType == SilverPartType.BaseContent)
                    {
                        this.VerticalOuterMargin = portalSettings.SilverPartBaseVerticalMarginAtBorder;
                        this.HorizontalOuterMargin = portalSettings.SilverPartBaseHorizontalMarginAtBorder;
                        this.VerticalInnerMargin = portalSettings.SilverPartBaseVerticalMarginInside;
                        this.HorizontalInnerMargin = portalSettings.SilverPartBaseHorizontalMarginInside;
                    }
                    else if (silverPart.SilverPartType == SilverPartType.Container)
                    {
                        this.VerticalOuterMargin = portalSettings.SilverPartContainerVerticalMarginAtBorder;
                        this.HorizontalOuterMargin = portalSettings.SilverPartContainerHorizontalMarginAtBorder;
                        this.VerticalInnerMargin = portalSettings.SilverPartContainerVerticalMarginInside;
                        this.HorizontalInnerMargin = portalSettings.SilverPartContainerHorizontalMarginInside;
                    }
                    else if (silverPart.SilverPartType == SilverPartType.Child)
                    {
                        this.VerticalOuterMargin = portalSettings.SilverPartChildVerticalMarginAtBorder;
                        this.HorizontalOuterMargin = portalSettings.SilverPartChildHorizontalMarginAtBorder;
                        this.VerticalInnerMargin = portalSettings.SilverPartChildVerticalMarginInside;
                        this.HorizontalInnerMargin = portalSettings.SilverPartChildHorizontalMarginInside;
                    }
                    else if (silverPart.SilverPartType == SilverPartType.Chromeless)
                    {
                        this.VerticalOuterMargin = portalSettings.SilverPartChromelessVerticalMarginAtBorder;
                        this.HorizontalOuterMargin = portalSettings.SilverPartChromelessHorizontalMarginAtBorder;
                        this.VerticalInnerMargin = portalSettings.SilverPartChromelessVerticalMarginInside;
                        this.HorizontalInnerMargin = portalSettings.SilverPartChromelessHorizontalMarginInside;
                    }
                }
            }
        }

        /// <summary>
        /// Builds the same margin CSS as SetStyling and lowers RequestedHeight and RequestedWidth
        /// the same way, so every call subtracts the margins once more.
        /// </summary>
        [Obsolete("these margins are not used anymore, margins defined at grid/stack should be used instead")]
        private string GetMarginsFromPortalSettigns()
        {
            Margin margin = new Margin();
            // Each side takes the outer margin when Position has that edge flag and the inner one
            // otherwise. For example, Position Top|Left with outer 10/8 and inner 4/2
            // (vertical/horizontal) gives top 10, bottom 4, left 8, right 2.
            margin.Top = (SilverFormComponentPosition.Top == (SilverFormComponentPosition.Top & Position)) ? VerticalOuterMargin : VerticalInnerMargin;
            margin.Bottom = (SilverFormComponentPosition.Bottom == (SilverFormComponentPosition.Bottom & Position)) ? VerticalOuterMargin : VerticalInnerMargin;
            margin.Left = (SilverFormComponentPosition.Left == (SilverFormComponentPosition.Left & Position)) ? HorizontalOuterMargin : HorizontalInnerMargin;
            margin.Right = (SilverFormComponentPosition.Right == (SilverFormComponentPosition.Right & Position)) ? HorizontalOuterMargin : HorizontalInnerMargin;
            if (margin.Top > 0)
            {
                this.RequestedHeight -= margin.Top;
            }
            if (margin.Bottom > 0)
            {
                this.RequestedHeight -= margin.Bottom;
            }
            if (margin.Right > 0)
            {
                this.RequestedWidth -= margin.Right;
            }
            if (margin.Left > 0)
            {
                this.RequestedWidth -= margin.Left;
            }
            // CSS shorthand order is top, right, bottom, left.
            string margins = string.Format("margin:{0}px {1}px {2}px {3}px;", margin.Top, margin.Right, margin.Bottom, margin.Left);
            return margins;
        }

        private void SetStyling()
        {
            // A hidden title bar takes precedence over a small one. The heights are 0px, 19px
            // (capped at 30px) or 27px (capped at 40px).
            if (HideTitleBar)
            {
                headerStyle += "height:0px;line-height: 0px;font-size: 0px;display:none;";
            }
            else if(HasSmallTitlebar)
            {
                headerStyle += "height:19px;max-height:30px;";
            }
            else // normal sillverpart title bar
            {
                headerStyle += "height:27px;max-height:40px;";
            }
            // Transparency of the window...
            if (IsTransparent)
            {
                // A transparent part gets only a transparent section background, with no
                // background rule for the header or content. Otherwise Container and Chromeless
                // parts get a grey header and content, and every other type gets white.
                sectionStyle += "background:transparent;";
            }
            else if (SilverPart.SilverPartType == SilverPartType.Container || SilverPart.SilverPartType == SilverPartType.Chromeless)
            {
                if (HasDarkTheme)
                {
                    headerStyle += "background:#D1D1D1;";
                    childStyle += "background:#D1D1D1;";
                }
                else
                {
                    headerStyle += "background:#D1D1D1;";
                    childStyle += "background:#D1D1D1;";
                }
            }
            else
            {
                headerStyle += "background: White;";
                childStyle += "background: White;";
            }
             //IOP-3910 - removing the check for Chromeless, just checking for Gap
            if (!SilverPart.IgnorePortalSettingsForMargin)
            {
                // With Position Top|Left, vertical outer/inner margins 10/4, horizontal 8/2 and a
                // requested size of 300 high by 400 wide, the margins are 10, 2, 4 and 8. The
                // height becomes 286, the width 390, and style gains "margin:10px 2px 4px 8px;".
                Margin margin = new Margin();
                margin.Top = (SilverFormComponentPosition.Top == (SilverFormComponentPosition.Top & Position)) ? VerticalOuterMargin : VerticalInnerMargin;
                margin.Bottom = (SilverFormComponentPosition.Bottom == (SilverFormComponentPosition.Bottom & Position)) ? VerticalOuterMargin : VerticalInnerMargin;
                margin.Left = (SilverFormComponentPosition.Left == (SilverFormComponentPosition.Left & Position)) ? HorizontalOuterMargin : HorizontalInnerMargin;
                margin.Right = (SilverFormComponentPosition.Right == (SilverFormComponentPosition.Right & Position)) ? HorizontalOuterMargin : HorizontalInnerMargin;
                // Only positive margins shrink the size. A negative margin still goes into the CSS
                // but does not enlarge the size.
                if (margin.Top > 0)
                {
                    this.RequestedHeight -= margin.Top;
                }
                if (margin.Bottom > 0)
                {
                    this.RequestedHeight -= margin.Bottom;
                }
                if (margin.Right > 0)
                {
                    this.RequestedWidth -= margin.Right;
                }
                if (margin.Left > 0)
                {
                    this.RequestedWidth -= margin.Left;
                }
                style += string.Format("margin:{0}px {1}px {2}px {3}px;", margin.Top, margin.Right, margin.Bottom, margin.Left);
            }

            // Min and max limits come straight from the part, are not reduced by margins, and are
            // added only when the part asks for them.
            if (SilverPart.SetMinSize)
            {
                style += string.Format("min-height:{0}px;min-width:{1}px;", SilverPart.RequestedMinHeight, SilverPart.RequestedMinWidth);
            }

            if (SilverPart.SetMaxSize)
            {
                style += string.Format("max-height:{0}px;max-width:{1}px;", SilverPart.RequestedMaxHeight, SilverPart.RequestedMaxWidth);
            }
        }
        
        private string GetTitle()
        {
            return SilverPart.Title;
        }

        /// <summary>
        /// The check is an exact type match, so subclasses of these three part types count as
        /// ordinary page parts.
        /// </summary>
        public bool IsFlowOnPageContainer()
        {
            var type = SilverPart.GetType();
            return type == typeof(FlowRunSilverPart) || type == typeof(FormTilePart) || type == typeof(PageViewerPart);
        }
        /// <summary>
        /// This will run all the FormInitializationAttributes on the appropriate instances
        /// </summary>
        /// <returns></returns>
        public string GetSerializedOptions()
        {
            // The dictionary becomes the client control's options. controlTypeName chooses between
            // the flow-on-page container and the plain page part container.
            var clientOptions = new Dictionary<string, object>();
            
            if(IsFlowOnPageContainer())
            {
                clientOptions["controlTypeName"] = "FlowOnPageContainer";
            }
            else
            {
                clientOptions["controlTypeName"] = "PagePartContainer";
            }

            clientOptions["isInDesignMode"] = Model.IsInDesignMode;
            // The design mode is copied onto the part before the part is passed to
            // FillClientOptionsByAttribute, so the part carries the current mode during that call.
            SilverPart.IsInDesignMode = Model.IsInDesignMode;

            ControlOptionsData.FillClientOptionsByAttribute(clientOptions, SilverPart);

            //IOP-3910 - removing the check for Chromeless, just checking for Gap
            if (!SilverPart.IgnorePortalSettingsForMargin)
            {
                // The gap uses the margins loaded in InitializeModel. For example, it serializes
                // as "gap":{"vInner":4,"hInner":2,"vOuter":10,"hOuter":8}, and it is left out when
                // the part ignores portal margins.
                clientOptions["gap"] = new Dictionary<string, int>() {{"vInner", VerticalInnerMargin},{"hInner", HorizontalInnerMargin},{"vOuter", VerticalOuterMargin},{"hOuter", HorizontalOuterMargin} };
            }

            if(clientOptions.Keys.Count > 0)
            {
                // An empty string is returned only when the dictionary holds no keys at this
                // point.
                return JsonConvert.SerializeObject(clientOptions);
            }
            return string.Empty;
        }
        
    }
}
