/*
 * Page model that extends a form surface with view data, the root component and page state. Read
 * restores it from a ReadStream: base fields first, then the designer size, the root component by
 * its stored type name, the rules flag and the CSS mode. GetCssPaths uses that CSS mode to build
 * versioned stylesheet paths from the default CSS documents and the page's own.
 */
using TorveNor;
using TorveNor.ComponentData;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Page.Personalization;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.Document;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Services.StyleSheet;
using TorveNor.ServiceLayer.Utilities;
using NorbeTix.UI.Forms;
using TorveNor.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;

namespace RalroRel.Models
{
    [Writable]
    public sealed class SilverlightPageViewModel : FormSurface
    {
        /// <summary>
        /// True by default, so a page whose stream has no AllowRuntimeCSSFileName value uses its
        /// static CssDocumentIds.
        /// </summary>
        private bool staticCssFiles = true;

        public FolderViewData ViewData { get; set; }
        public string PageName { get; set; }
        public SilverFormComponentBase Root { get; set; }
        public bool HasAllViews { get; set; }
        public double DesignedWidth { get; set; }
        public double DesignedHeight { get; set; }
        public bool HasVisibilityRules { get; set; }
        public bool IsSLPage { get; set; }
        public string NavigationBehaviour { get; set; }
        public bool NoViewAvailable { get; set; } = false;
        public string[] MissingViewNames { get; set; }
        public string ConfigurationStorageId { get; set; }
        public bool IsInPreviewMode { get; set; }
        public bool StaticCssFiles
        {
            get => staticCssFiles;
            set => staticCssFiles = value;
        }

        [WritableValue]
        public string PageContextId { get; set; }
        /// <summary>
        /// Starts empty rather than null, so callers can enumerate it without a null check.
        /// </summary>
        public IFormComponent[] DateRangeAwareComponents { get; set; } = new IFormComponent[0];
        public PagePersonalizationModel Personalization { get; set; }
        public Dictionary<string, object> InitialPartsData { get; set; }

        public override void Read(ReadStream stream)
        {
            base.Read(stream);
            // NaN, not zero, marks a designer size that is missing from the stream.
            this.DesignedWidth = stream.GetValue<double>("designerWidth", double.NaN);
            this.DesignedHeight = stream.GetValue<double>("designerHeight", double.NaN);
            if (stream.ContainsValue("rootType"))
            {
                // The root's concrete type is stored by full name and resolved first so the root
                // value can be read as that type. The as-cast leaves Root null when the result is
                // not a SilverFormComponentBase.
                Type type = TypeUtilities.FindTypeByFullName(stream.GetValue<string>("rootType"), true);
                this.Root = stream.GetValue("root", type) as SilverFormComponentBase;
            }
            if (stream.ContainsValue("HasVisibilityRules"))
            {
                HasVisibilityRules = stream.GetValue<bool>("HasVisibilityRules", false);
            }
            if (stream.ContainsValue("RunOutcomeRulesAtStartup"))
            {
                HasVisibilityRules = stream.GetValue<bool>("HasVisibilityRules", false);
            }
            if (stream.ContainsValue("AllowRuntimeCSSFileName"))
            {
                // The stored flag is inverted: AllowRuntimeCSSFileName true means the CSS ids come
                // from form data at run time, so staticCssFiles becomes false.
                staticCssFiles = !stream.GetValue<bool>("AllowRuntimeCSSFileName");
            }
        }

        /// <summary>
        /// Works on the page model passed in, not on this instance. Default CSS documents come
        /// first, then the page's own. In static mode the page's own are its CssDocumentIds; in
        /// runtime mode they are the string array found in formData under the key named by
        /// CssDocumentDataName.
        /// </summary>
        public string[] GetCssPaths(CssService cssService, AbstractUserContext userContext,
            SilverlightPageViewModel silverlightPageViewModel, Dictionary<string, object> formData = null)
        {
            var defaultCssDocumentIds = cssService.GetAllDefaultCssDocumentIds(userContext);
            if (defaultCssDocumentIds == null)
            {
                defaultCssDocumentIds = new string[0];
            }

            string[] localCssDocumentIds = new string[0];
            if (silverlightPageViewModel.StaticCssFiles)
            {
                localCssDocumentIds = silverlightPageViewModel.CssDocumentIds;
            }
            else
            {
                if (!string.IsNullOrWhiteSpace(silverlightPageViewModel.CssDocumentDataName) && formData?.ContainsKey(silverlightPageViewModel.CssDocumentDataName) == true)
                {
                    // A value of any other type gives null here, which the ?? below turns into no
                    // page ids.
                    localCssDocumentIds = formData[silverlightPageViewModel.CssDocumentDataName] as string[];
                }
            }

            var distinctCssIds = defaultCssDocumentIds.Concat(localCssDocumentIds ?? new string[0]);
            if (distinctCssIds.Any())
            {
                var cssDocuments = cssService.GetDocumentsByDocumentIds(userContext, distinctCssIds.ToArray());
                if (cssDocuments != null && cssDocuments.Any())
                {
                    // Each path is the document name plus .css, with the modified date in
                    // round-trip "O" format as the md query value. The path therefore changes
                    // whenever the document's modified date changes.
                    return cssDocuments.Select(s =>
                        $"{s.DocumentName}.css?md={s.ModifiedDate.ToString("O")}"
                    ).ToArray();
                }
            }

            // Reached when no ids were gathered or the service returned no documents.
            return new string[0];
        }
    }
}
