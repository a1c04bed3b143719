/*
 * Holds a page's form definition, covering its root component, rules, data flows, input data, CSS
 * and validation settings, and restores it from a key/value ReadStream. Read copies a key only
 * when ContainsValue reports it, so an absent key leaves its property at its prior value.
 * ReadComplete uses what Read stored and pushes the designed width and height onto Root. Save
 * writes only the root component and its type name, so no other property is written by Save.
 */
using System;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Utilities;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using TorveNor.Design.ConfigurationStorage;
using NorbeTix.UI.Core.FormDesignerModel;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
    [Writable]
    public sealed class SilverlightPageViewModel : IWritable, IReadComplete, IFormSurface
    {
        public FolderViewData ViewData { get; set; }
        public string FolderId { get; set; }
        public string PageName { get; set; }
        public string FormBackgroundId { get; set; }
        public SilverFormComponentBase Root { get; set; }
        public bool HasAllViews { get; set; }
        public FormInputDataDescription[] InputData { get; set; }
        public FormDataFlow[] DataFlows { get; set; }
        public double DesignedWidth { get; set; }
        public double DesignedHeight { get; set; }
        public FormOutcomeRuleGroup[] OutcomeRuleGroups { get; set; }
        public FormCustomRule[] CustomRules { get; set; }
        public FormVisibilityRule[] VisibilityRules { get; set; }
        public bool HasVisibilityRules { get; set; }
        public string FormTitle { get; set; }
        public string[] RunOutcomeRulesAtStartup { get; set; }
        public bool IsSLPage { get; set; }
        public string NavigationBehaviour { get; set; }

        public bool NoViewAvailable { get; set; }
        public string[] MissingViewNames { get; set; }

        public string ConfigurationStorageId { get; set; }

        public string DefaultOutcomeSenarioComponentId { get; set; }

        /// <summary>
        /// Starts as an empty array rather than null until assigned.
        /// </summary>
        public IFormComponent[] DateRangeAwareComponents { get; set; } = new IFormComponent[0];

        public string[] CssDocumentIds { get; set; }

        /// <summary>
        /// Defaults to true, so a stream without AllowRuntimeCSSFileName keeps static CSS files.
        /// </summary>
        private bool staticCssFiles = true;
        public bool StaticCssFiles
        {
            get
            {
                return staticCssFiles;
            }
            set
            {
                staticCssFiles = value;
            }
        }

        public string CssDocumentDataName { get; set; }

        public FormValidationSetting FormValidationSetting { get; set; }

        /// <summary>
        /// The setter turns null into a new LabelAttributes, but the field itself starts null, so
        /// FormFont reads null until first assigned.
        /// </summary>
        private LabelAttributes formFont;
        public LabelAttributes FormFont
        {
            get { return formFont; }
            set { formFont = value ?? new LabelAttributes(); }
        }

        public KeyTriggerDefinition[] KeyTriggers { get; set; }
        [WritableValue]
        public string PageContextId { get; set; }

        /// <summary>
        /// Forwards to Root.Container, so it throws NullReferenceException while Root is null.
        /// </summary>
        public IFormContainer RootContainer { get { return Root.Container; } set { Root.Container = value; } }

        #region Read/Write

        public void Read(ReadStream stream)
        {
            // A missing size key yields NaN, which ReadComplete treats as no designed size and
            // skips.
            this.DesignedWidth = stream.GetValue<double>("designerWidth", double.NaN);
            this.DesignedHeight = stream.GetValue<double>("designerHeight", double.NaN);
            
            if( stream.ContainsValue("FormBackgroundId") )
            {
                FormBackgroundId = stream.GetValue<string>("FormBackgroundId");
            }
            
            // The root's concrete type is resolved from the stored name first, so stream.GetValue
            // can build that type. The as cast leaves Root null if the result is not a
            // SilverFormComponentBase.
            if (stream.ContainsValue("rootType"))
            {
                string typeName = stream.GetValue<string>("rootType");
                Type rootType = TypeUtilities.FindTypeByFullName(typeName, true);
                this.Root = stream.GetValue("root", rootType) as SilverFormComponentBase;
            }
            if( stream.ContainsValue("CustomRules") )
            {
                // When the key is absent this block is skipped, so CustomRules keeps its prior
                // value, null on a new instance, not the empty array passed as default.
                this.CustomRules = stream.GetValue<FormCustomRule[]>("CustomRules", new FormCustomRule[0]);
            }
            if (stream.ContainsValue("VisibilityRules"))
            {
                this.VisibilityRules = stream.GetValue<FormVisibilityRule[]>("VisibilityRules", new FormVisibilityRule[0]);
            }
            if (stream.ContainsValue("HasVisibilityRules"))
            {
                this.HasVisibilityRules = stream.GetValue<bool>("HasVisibilityRules", false);
            }
            if( stream.ContainsValue("FormTitle") )
            {
                this.FormTitle = stream.GetValue<string>("FormTitle");
            }
            if (stream.ContainsValue("RunOutcomeRulesAtStartup"))
            {
                this.HasVisibilityRules = stream.GetValue<bool>("HasVisibilityRules", false);
            }
            if (stream.ContainsValue("RunOutcomeRulesAtStartup"))
            {
                this.RunOutcomeRulesAtStartup = stream.GetValue<string[]>("RunOutcomeRulesAtStartup", new string[0]);
            }
            if (stream.ContainsValue("InputData"))
            {
                this.InputData = stream.GetValue<FormInputDataDescription[]>("InputData", new FormInputDataDescription[0]);
            }
            if(stream.ContainsValue("DataFlows"))
            {
                this.DataFlows = stream.GetValue<FormDataFlow[]>("DataFlows", new FormDataFlow[0]);
            }
            if (stream.ContainsValue("OutcomeRuleGroups"))
            {
                this.OutcomeRuleGroups = stream.GetValue<FormOutcomeRuleGroup[]>("OutcomeRuleGroups", new FormOutcomeRuleGroup[0]);
            }
            if (stream.ContainsValue("DefaultOutcomeSenarioComponentId"))
            {
                this.DefaultOutcomeSenarioComponentId = stream.GetValue<string>("DefaultOutcomeSenarioComponentId");
            }
            if (stream.ContainsValue("CssDocumentIds"))
            {
                CssDocumentIds = stream.GetValue<string[]>("CssDocumentIds");
            }
            // The stored flag is inverted: AllowRuntimeCSSFileName true gives StaticCssFiles
            // false, and false gives true.
            if (stream.ContainsValue("AllowRuntimeCSSFileName"))
            {
                this.StaticCssFiles = !stream.GetValue<bool>("AllowRuntimeCSSFileName");
            }
            if (stream.ContainsValue("CssDocumentDataName"))
            {
                CssDocumentDataName = stream.GetValue<string>("CssDocumentDataName");
            }
            if( stream.ContainsValue("FormValidationSetting"))
            {
                this.FormValidationSetting = stream.GetValue<FormValidationSetting>("FormValidationSetting");
            }
            if (stream.ContainsValue("FormFont"))
            {
                this.FormFont = stream.GetValue<LabelAttributes>("FormFont");
            }
            // This key is lower-camel, like designerWidth, designerHeight, rootType and root,
            // while the other keys are Pascal case.
            if (stream.ContainsValue("keyTriggers"))
            {
                this.KeyTriggers = stream.GetValue<KeyTriggerDefinition[]>("keyTriggers", new KeyTriggerDefinition[0]);
            }

        }
        /// <summary>
        /// Copies DesignedWidth and DesignedHeight to Root's requested size only when Root exists
        /// and the value is finite. NaN from a missing key therefore leaves Root's own size as it
        /// was.
        /// </summary>
        public void ReadComplete()
        {
            // patch up the range of the page
            if (Root != null && !double.IsNaN(this.DesignedWidth) && !double.IsInfinity(this.DesignedWidth))
                Root.RequestedWidth = DesignedWidth;
            if (Root != null && !double.IsNaN(this.DesignedHeight) && !double.IsInfinity(this.DesignedHeight))
                Root.RequestedHeight = DesignedHeight;
        }
        public void Save(WriteStream stream)
        {
            // Writes the assembly-qualified type name under rootType and the root under root, the
            // keys Read looks for. With a null Root nothing is written, and Read then skips the
            // root.
            object potentialRoot = this.Root;
            if( potentialRoot != null )
            {
                stream.Add("rootType", potentialRoot.GetType().AssemblyQualifiedName);
                stream.Add("root", potentialRoot);
            }
        }
        #endregion
    }
}
