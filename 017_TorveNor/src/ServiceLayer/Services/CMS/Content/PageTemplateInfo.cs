/*
 * Holds the editable settings of one page template (its template body, a style sheet name, a flag
 * and list for sub-page templates, up to 20 named content areas and up to 10 file slots) and
 * converts them into a PageTemplateData through BuildPageTemplateData. Attributes on each property
 * tell a property editor how to group, order, hide and validate it. NumberOfContentAreas and
 * NumberOfFiles are the shared state that decides which slots BuildPageTemplateData fills and
 * which names GetValidationIssues checks. The option lists for the style sheet and the sub-page
 * templates are loaded through the ORM on first read and cached per instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.ComponentModel;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Utilities.validation;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.CMS.Content;
using TorveNor.ServiceLayer.Services.CMS.CSS;
using TorveNor.ServiceLayer.Services.CMS.Templates;
using TorveNor.Design.Properties;

namespace TorveNor.ServiceLayer.Services.CMS.Content
{
    /// <summary>
    /// Validation is declared two ways here. Rule attributes cover single properties:
    /// RequiredProperty on Name and Content, and NumberBelowRule on the two counts. The per-slot
    /// name checks in GetValidationIssues each compare two properties at once, a count and a name.
    /// Every PropertyClassification path starts with "New Template", and its second element names
    /// the group the property sits in, such as "Template" or "Template File 4".
    /// </summary>
    [ValidationRules]
    class PageTemplateInfo : INotifyPropertyChanged, IValidationSource
    {
        /// <summary>
        /// Backing fields for Name and the two slot counts. The counts start at 0, so a new
        /// instance has no content areas or files in use until something sets them.
        /// </summary>
        private String name;
        private int numberOfContentAreas;
        private int numberOfFiles;
        /// <summary>
        /// Raw template bytes as picked in the editor; they stay undecoded until
        /// BuildPageTemplateData turns them into text.
        /// </summary>
        private byte[] content;
        /// <summary>
        /// Backs RestrictTemplatesForSubPages, whose value the hide attribute on TemplateList
        /// refers to by name.
        /// </summary>
        private bool restrictTemplatesForSubPages;
        /// <summary>
        /// Holds the array assigned to TemplateList and stays null until then.
        /// BuildPageTemplateData hands this same array on without copying it.
        /// </summary>
        private String[] templateList;
        /// <summary>
        /// Cache for PageTemplates, where null means not loaded yet. Once it is set nothing clears
        /// it, so templates created after the first read are not offered by this instance.
        /// </summary>
        private String[] pageTemplates;
        /// <summary>
        /// Cache for CssDataNames, following the same load-once rule as pageTemplates.
        /// </summary>
        private String[] cssDataNames;

        /// <summary>
        /// Template name. GetValidationIssues does not check it; the requirement is declared only
        /// through the RequiredProperty attribute and its message.
        /// </summary>
        [PropertyClassification(0, "Name", new String[] { "New Template", "Template" })]
        [RequiredProperty("Name is a compulsory field")]
        public String Name
        {
            get
            {
                return name;
            }
            set
            {
                // The field is written before the event is raised, so a handler that reads Name
                // back sees the new value. The same order holds in every notifying setter in this
                // class.
                name = value;
                OnPropertyChanged("Name");
            }
        }
        /// <summary>
        /// Number of content areas in use, with a NumberBelowRule limit of 21, one past the 20 area
        /// slots. This count is the single switch for the slots. With 3, areas 1 to 3 are built and
        /// checked and areas 4 to 20 are ignored, although their values stay on the object. A count
        /// of 0 or below leaves every slot unused.
        /// </summary>
        [NumberBelowRule(21)]
        [NumericEditor]
        [PropertyClassification(1, "Number of Content Areas", new String[] { "New Template", "Template" })]
        public int NumberOfContentAreas
        {
            get
            {
                return numberOfContentAreas;
            }
            set
            {
                // There is no range check in the setter; whatever the caller gives is stored, and
                // the limit is declared only by the NumberBelowRule attribute.
                numberOfContentAreas = value;
                // Listeners hear about the new count at once, and the hide attribute on every area
                // slot names this property.
                OnPropertyChanged("NumberOfContentAreas");
            }
        }
        /// <summary>
        /// Number of file slots in use. Its limit of 11 is one past the 10 file slots, and it works
        /// like NumberOfContentAreas. With 2, files 1 and 2 are built into images and checked, and
        /// files 3 to 10 are skipped.
        /// </summary>
        [NumberBelowRule(11)]
        [NumericEditor]
        [PropertyClassification( 2, "Number of Files", new String[] { "New Template", "Template" })]
        public int NumberOfFiles
        {
            get
            {
                return numberOfFiles;
            }
            set
            {
                numberOfFiles = value;
                OnPropertyChanged("NumberOfFiles");
            }
        }

        /// <summary>
        /// Area slot 1. Its hide attribute pairs NumberOfContentAreas with 1. That is the same
        /// threshold BuildPageTemplateData tests as NumberOfContentAreas &lt; 1 and
        /// GetValidationIssues tests as &gt; 0. When slots are added or renumbered, the attribute
        /// index, the build test and the check have to be kept in step.
        /// </summary>
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 1, ComparisonType.Below)]
        [PropertyClassification(0, "Name", new String[] { "New Template", "Template Content Area 1" })]
        public String Area1Name
        {
            get
            {
                // Starts as "Content 1" from the field initializer, so a fresh slot already has a
                // name and passes the emptiness check.
                return area1Name;
            }
            set
            {
                area1Name = value;
                OnPropertyChanged("Area1Name");
            }
        }
        /// <summary>
        /// Auto-property that raises no change event. Its value goes into PageTemplateText.Type
        /// only when slot 1 is in use.
        /// </summary>
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 1, ComparisonType.Below)]
        [PropertyClassification(1, "Type of Content", new String[] { "New Template", "Template Content Area 1" })]
        public PageTemplateType Area1Type { get; set; }
        /// <summary>
        /// Defaults to false and is copied into PageTemplateText.Required. Nothing in this class
        /// enforces the flag itself.
        /// </summary>
        [PropertyClassification(2, "Required", new String[] { "New Template", "Template Content Area 1" })]
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 1, ComparisonType.Below)]
        public bool Area1Required { get; set; }

        /// <summary>
        /// Area slot 2 is built and checked once NumberOfContentAreas is 2 or more. With a count of
        /// 1, its name, type and flag are kept but left out.
        /// </summary>
        [PropertyClassification(0, "Name", new String[] { "New Template", "Template Content Area 2" })]
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 2, ComparisonType.Below)]
        public String Area2Name
        {
            get
            {
                return area2Name;
            }
            set
            {
                area2Name = value;
                OnPropertyChanged("Area2Name");
            }
        }
        [PropertyClassification(1, "Type of Content", new String[] { "New Template", "Template Content Area 2" })]
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 2, ComparisonType.Below)]
        public PageTemplateType Area2Type { get; set; }
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 2, ComparisonType.Below)]
        [PropertyClassification(2, "Required", new String[] { "New Template", "Template Content Area 2" })]
        public bool Area2Required { get; set; }

        /// <summary>
        /// Area slot 3 is built into Text3, and its name is checked, once NumberOfContentAreas
        /// reaches 3. The name defaults to "Content 3".
        /// </summary>
        [PropertyClassification(0, "Name", new String[] { "New Template", "Template Content Area 3" })]
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 3, ComparisonType.Below)]
        public String Area3Name
        {
            get
            {
                return area3Name;
            }
            set
            {
                area3Name = value;
                OnPropertyChanged("Area3Name");
            }
        }
        [PropertyClassification(1, "Type of Content", new String[] { "New Template", "Template Content Area 3" })]
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 3, ComparisonType.Below)]
        public PageTemplateType Area3Type { get; set; }
        [PropertyClassification(2, "Required", new String[] { "New Template", "Template Content Area 3" })]
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 3, ComparisonType.Below)]
        public bool Area3Required { get; set; }

        /// <summary>
        /// Area slot 4: with NumberOfContentAreas at 4 this is the last slot built. At 3 its values
        /// stay on the object but Text4 is null.
        /// </summary>
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 4, ComparisonType.Below)]
        [PropertyClassification(0, "Name", new String[] { "New Template", "Template Content Area 4" })]
        public String Area4Name
        {
            get
            {
                return area4Name;
            }
            set
            {
                area4Name = value;
                OnPropertyChanged("Area4Name");
            }
        }
        [PropertyClassification(1, "Type of Content", new String[] { "New Template", "Template Content Area 4" })]
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 4, ComparisonType.Below)]
        public PageTemplateType Area4Type { get; set; }
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 4, ComparisonType.Below)]
        [PropertyClassification(2, "Required", new String[] { "New Template", "Template Content Area 4" })]
        public bool Area4Required { get; set; }

        /// <summary>
        /// Area slot 5. As with every slot, only the name setter raises PropertyChanged; Area5Type
        /// and Area5Required are plain auto-properties.
        /// </summary>
        [PropertyClassification(0, "Name", new String[] { "New Template", "Template Content Area 5" })]
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 5, ComparisonType.Below)]
        public String Area5Name
        {
            get
            {
                return area5Name;
            }
            set
            {
                area5Name = value;
                OnPropertyChanged("Area5Name");
            }
        }
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 5, ComparisonType.Below)]
        [PropertyClassification(1, "Type of Content", new String[] { "New Template", "Template Content Area 5" })]
        public PageTemplateType Area5Type { get; set; }
        [PropertyClassification(2, "Required", new String[] { "New Template", "Template Content Area 5" })]
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 5, ComparisonType.Below)]
        public bool Area5Required { get; set; }

        /// <summary>
        /// Area slot 6 has threshold 6 and the default name "Content 6". Its hide attribute, build
        /// test and check all use the same index.
        /// </summary>
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 6, ComparisonType.Below)]
        [PropertyClassification(0, "Name", new String[] { "New Template", "Template Content Area 6" })]
        public String Area6Name
        {
            get
            {
                return area6Name;
            }
            set
            {
                area6Name = value;
                OnPropertyChanged("Area6Name");
            }
        }
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 6, ComparisonType.Below)]
        [PropertyClassification(1, "Type of Content", new String[] { "New Template", "Template Content Area 6" })]
        public PageTemplateType Area6Type { get; set; }
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 6, ComparisonType.Below)]
        [PropertyClassification(2, "Required", new String[] { "New Template", "Template Content Area 6" })]
        public bool Area6Required { get; set; }

        /// <summary>
        /// Area slot 7 appears in the built data as Text7, filled from Area7Name, Area7Required and
        /// Area7Type.
        /// </summary>
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 7, ComparisonType.Below)]
        [PropertyClassification(0, "Name", new String[] { "New Template", "Template Content Area 7" })]
        public String Area7Name
        {
            get
            {
                return area7Name;
            }
            set
            {
                area7Name = value;
                OnPropertyChanged("Area7Name");
            }
        }
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 7, ComparisonType.Below)]
        [PropertyClassification(1, "Type of Content", new String[] { "New Template", "Template Content Area 7" })]
        public PageTemplateType Area7Type { get; set; }
        [PropertyClassification(2, "Required", new String[] { "New Template", "Template Content Area 7" })]
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 7, ComparisonType.Below)]
        public bool Area7Required { get; set; }

        /// <summary>
        /// Area slot 8: an empty Area8Name counts as a Fatal issue only when NumberOfContentAreas
        /// is above 7. Below that it is ignored.
        /// </summary>
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 8, ComparisonType.Below)]
        [PropertyClassification(0, "Name", new String[] { "New Template", "Template Content Area 8" })]
        public String Area8Name
        {
            get
            {
                return area8Name;
            }
            set
            {
                area8Name = value;
                OnPropertyChanged("Area8Name");
            }
        }
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 8, ComparisonType.Below)]
        [PropertyClassification(1, "Type of Content", new String[] { "New Template", "Template Content Area 8" })]
        public PageTemplateType Area8Type { get; set; }
        [PropertyClassification(2, "Required", new String[] { "New Template", "Template Content Area 8" })]
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 8, ComparisonType.Below)]
        public bool Area8Required { get; set; }

        /// <summary>
        /// Area slot 9 has threshold 9. Its Type and Required companions carry the same hide
        /// attribute, so all three values of the slot are tied to one count.
        /// </summary>
        [PropertyClassification(0, "Name", new String[] { "New Template", "Template Content Area 9" })]
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 9, ComparisonType.Below)]
        public String Area9Name
        {
            get
            {
                return area9Name;
            }
            set
            {
                area9Name = value;
                OnPropertyChanged("Area9Name");
            }
        }
        [PropertyClassification(1, "Type of Content", new String[] { "New Template", "Template Content Area 9" })]
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 9, ComparisonType.Below)]
        public PageTemplateType Area9Type { get; set; }
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 9, ComparisonType.Below)]
        [PropertyClassification(2, "Required", new String[] { "New Template", "Template Content Area 9" })]
        public bool Area9Required { get; set; }

        /// <summary>
        /// Area slot 10 is checked by GetValidationIssues when the count exceeds 9 and built as
        /// Text10 when the count is at least 10.
        /// </summary>
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 10, ComparisonType.Below)]
        [PropertyClassification(0, "Name", new String[] { "New Template", "Template Content Area 10" })]
        public String Area10Name
        {
            get
            {
                return area10Name;
            }
            set
            {
                area10Name = value;
                OnPropertyChanged("Area10Name");
            }
        }
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 10, ComparisonType.Below)]
        [PropertyClassification(1, "Type of Content", new String[] { "New Template", "Template Content Area 10" })]
        public PageTemplateType Area10Type { get; set; }
        [PropertyClassification(2, "Required", new String[] { "New Template", "Template Content Area 10" })]
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 10, ComparisonType.Below)]
        public bool Area10Required { get; set; }

        /// <summary>
        /// Area slot 11 is the first slot past ten. With the count at 10, everything from here
        /// through slot 20 is left out.
        /// </summary>
        [PropertyClassification(0, "Name", new String[] { "New Template", "Template Content Area 11" })]
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 11, ComparisonType.Below)]
        public String Area11Name
        {
            get
            {
                return area11Name;
            }
            set
            {
                area11Name = value;
                OnPropertyChanged("Area11Name");
            }
        }
        [PropertyClassification(1, "Type of Content", new String[] { "New Template", "Template Content Area 11" })]
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 11, ComparisonType.Below)]
        public PageTemplateType Area11Type { get; set; }
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 11, ComparisonType.Below)]
        [PropertyClassification(2, "Required", new String[] { "New Template", "Template Content Area 11" })]
        public bool Area11Required { get; set; }

        /// <summary>
        /// Area slot 12 has threshold 12 and the default name "Content 12".
        /// </summary>
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 12, ComparisonType.Below)]
        [PropertyClassification(0, "Name", new String[] { "New Template", "Template Content Area 12" })]
        public String Area12Name
        {
            get
            {
                return area12Name;
            }
            set
            {
                area12Name = value;
                OnPropertyChanged("Area12Name");
            }
        }
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 12, ComparisonType.Below)]
        [PropertyClassification(1, "Type of Content", new String[] { "New Template", "Template Content Area 12" })]
        public PageTemplateType Area12Type { get; set; }
        [PropertyClassification(2, "Required", new String[] { "New Template", "Template Content Area 12" })]
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 12, ComparisonType.Below)]
        public bool Area12Required { get; set; }

        /// <summary>
        /// Area slot 13: its default name is "Content 13", so it passes the name check unless a
        /// user clears it.
        /// </summary>
        [PropertyClassification(0, "Name", new String[] { "New Template", "Template Content Area 13" })]
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 13, ComparisonType.Below)]
        public String Area13Name
        {
            get
            {
                return area13Name;
            }
            set
            {
                area13Name = value;
                OnPropertyChanged("Area13Name");
            }
        }
        [PropertyClassification(1, "Type of Content", new String[] { "New Template", "Template Content Area 13" })]
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 13, ComparisonType.Below)]
        public PageTemplateType Area13Type { get; set; }
        [PropertyClassification(2, "Required", new String[] { "New Template", "Template Content Area 13" })]
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 13, ComparisonType.Below)]
        public bool Area13Required { get; set; }

        /// <summary>
        /// Area slot 14 is built as Text14 when NumberOfContentAreas is 14 or more.
        /// </summary>
        [PropertyClassification(0, "Name", new String[] { "New Template", "Template Content Area 14" })]
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 14, ComparisonType.Below)]
        public String Area14Name
        {
            get
            {
                return area14Name;
            }
            set
            {
                area14Name = value;
                OnPropertyChanged("Area14Name");
            }
        }
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 14, ComparisonType.Below)]
        [PropertyClassification(1, "Type of Content", new String[] { "New Template", "Template Content Area 14" })]
        public PageTemplateType Area14Type { get; set; }
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 14, ComparisonType.Below)]
        [PropertyClassification(2, "Required", new String[] { "New Template", "Template Content Area 14" })]
        public bool Area14Required { get; set; }

        /// <summary>
        /// Area slot 15 has threshold 15; Area15Type and Area15Required raise no change event.
        /// </summary>
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 15, ComparisonType.Below)]
        [PropertyClassification(0, "Name", new String[] { "New Template", "Template Content Area 15" })]
        public String Area15Name
        {
            get
            {
                return area15Name;
            }
            set
            {
                area15Name = value;
                OnPropertyChanged("Area15Name");
            }
        }
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 15, ComparisonType.Below)]
        [PropertyClassification(1, "Type of Content", new String[] { "New Template", "Template Content Area 15" })]
        public PageTemplateType Area15Type { get; set; }
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 15, ComparisonType.Below)]
        [PropertyClassification(2, "Required", new String[] { "New Template", "Template Content Area 15" })]
        public bool Area15Required { get; set; }

        /// <summary>
        /// Area slot 16: with a count of 16, the build fills Text1 to Text16 and leaves Text17 to
        /// Text20 null.
        /// </summary>
        [PropertyClassification(0, "Name", new String[] { "New Template", "Template Content Area 16" })]
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 16, ComparisonType.Below)]
        public String Area16Name
        {
            get
            {
                return area16Name;
            }
            set
            {
                area16Name = value;
                OnPropertyChanged("Area16Name");
            }
        }
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 16, ComparisonType.Below)]
        [PropertyClassification(1, "Type of Content", new String[] { "New Template", "Template Content Area 16" })]
        public PageTemplateType Area16Type { get; set; }
        [PropertyClassification(2, "Required", new String[] { "New Template", "Template Content Area 16" })]
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 16, ComparisonType.Below)]
        public bool Area16Required { get; set; }

        /// <summary>
        /// Area slot 17 has threshold 17 and is checked when the count is above 16.
        /// </summary>
        [PropertyClassification(0, "Name", new String[] { "New Template", "Template Content Area 17" })]
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 17, ComparisonType.Below)]
        public String Area17Name
        {
            get
            {
                return area17Name;
            }
            set
            {
                area17Name = value;
                OnPropertyChanged("Area17Name");
            }
        }
        [PropertyClassification(1, "Type of Content", new String[] { "New Template", "Template Content Area 17" })]
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 17, ComparisonType.Below)]
        public PageTemplateType Area17Type { get; set; }
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 17, ComparisonType.Below)]
        [PropertyClassification(2, "Required", new String[] { "New Template", "Template Content Area 17" })]
        public bool Area17Required { get; set; }

        /// <summary>
        /// Area slot 18 has threshold 18 and the default name "Content 18".
        /// </summary>
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 18, ComparisonType.Below)]
        [PropertyClassification(0, "Name", new String[] { "New Template", "Template Content Area 18" })]
        public String Area18Name
        {
            get
            {
                return area18Name;
            }
            set
            {
                area18Name = value;
                OnPropertyChanged("Area18Name");
            }
        }
        [PropertyClassification(1, "Type of Content", new String[] { "New Template", "Template Content Area 18" })]
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 18, ComparisonType.Below)]
        public PageTemplateType Area18Type { get; set; }
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 18, ComparisonType.Below)]
        [PropertyClassification(2, "Required", new String[] { "New Template", "Template Content Area 18" })]
        public bool Area18Required { get; set; }

        /// <summary>
        /// Area slot 19 is used only when NumberOfContentAreas is 19 or more.
        /// </summary>
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 19, ComparisonType.Below)]
        [PropertyClassification(0, "Name", new String[] { "New Template", "Template Content Area 19" })]
        public String Area19Name
        {
            get
            {
                return area19Name;
            }
            set
            {
                area19Name = value;
                OnPropertyChanged("Area19Name");
            }
        }
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 19, ComparisonType.Below)]
        [PropertyClassification(1, "Type of Content", new String[] { "New Template", "Template Content Area 19" })]
        public PageTemplateType Area19Type { get; set; }
        [PropertyClassification(2, "Required", new String[] { "New Template", "Template Content Area 19" })]
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 19, ComparisonType.Below)]
        public bool Area19Required { get; set; }

        /// <summary>
        /// Area slot 20 is the last one, reached only by a count of at least 20. A larger count
        /// still yields just twenty texts, since there is no Text21.
        /// </summary>
        [PropertyClassification(0, "Name", new String[] { "New Template", "Template Content Area 20" })]
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 20, ComparisonType.Below)]
        public String Area20Name
        {
            get
            {
                return area20Name;
            }
            set
            {
                area20Name = value;
                OnPropertyChanged("Area20Name");
            }
        }
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 20, ComparisonType.Below)]
        [PropertyClassification(1, "Type of Content", new String[] { "New Template", "Template Content Area 20" })]
        public PageTemplateType Area20Type { get; set; }
        [PropertyClassification(2, "Required", new String[] { "New Template", "Template Content Area 20" })]
        [PropertyHiddenByValueComparable("NumberOfContentAreas", 20, ComparisonType.Below)]
        public bool Area20Required { get; set; }

        /// <summary>
        /// File slot 1 follows the same pattern as the areas, keyed to NumberOfFiles.
        /// BuildPageTemplateData turns it into Image1 when NumberOfFiles is at least 1, and in that
        /// case GetValidationIssues requires a non-empty File1Name.
        /// </summary>
        [PropertyHiddenByValueComparable("NumberOfFiles", 1, ComparisonType.Below)]
        [PropertyClassification(0, "Name", new String[] { "New Template", "Template File 1" })]
        public String File1Name
        {
            get
            {
                // Starts as "File 1" from its field initializer.
                return file1Name;
            }
            set
            {
                file1Name = value;
                OnPropertyChanged("File1Name");
            }
        }
        /// <summary>
        /// Width and Height are plain ints that default to 0 and are copied as-is into the
        /// PageTemplateImage. No range or sign check applies to them in this class.
        /// </summary>
        [PropertyClassification(1, "Width", new String[] { "New Template", "Template File 1" })]
        [PropertyHiddenByValueComparable("NumberOfFiles", 1, ComparisonType.Below)]
        public int File1Width { get; set; }
        [PropertyHiddenByValueComparable("NumberOfFiles", 1, ComparisonType.Below)]
        [PropertyClassification(2, "Height", new String[] { "New Template", "Template File 1" })]
        public int File1Height { get; set; }
        /// <summary>
        /// Defaults to false and is copied into PageTemplateImage.Required.
        /// </summary>
        [PropertyHiddenByValueComparable("NumberOfFiles", 1, ComparisonType.Below)]
        [PropertyClassification(3, "Required", new String[] { "New Template", "Template File 1" })]
        public bool File1Required { get; set; }

        /// <summary>
        /// File slot 2 is built as Image2, and its name checked, once NumberOfFiles reaches 2. The
        /// name defaults to "File 2".
        /// </summary>
        [PropertyClassification(0, "Name", new String[] { "New Template", "Template File 2" })]
        [PropertyHiddenByValueComparable("NumberOfFiles", 2, ComparisonType.Below)]
        public String File2Name
        {
            get
            {
                return file2Name;
            }
            set
            {
                file2Name = value;
                OnPropertyChanged("File2Name");
            }
        }
        [PropertyClassification(2, "Width", new String[] { "New Template", "Template File 2" })]
        [PropertyHiddenByValueComparable("NumberOfFiles", 2, ComparisonType.Below)]
        public int File2Width { get; set; }
        [PropertyHiddenByValueComparable("NumberOfFiles", 2, ComparisonType.Below)]
        [PropertyClassification(2, "Height", new String[] { "New Template", "Template File 2" })]
        public int File2Height { get; set; }
        [PropertyClassification(3, "Required", new String[] { "New Template", "Template File 2" })]
        [PropertyHiddenByValueComparable("NumberOfFiles", 2, ComparisonType.Below)]
        public bool File2Required { get; set; }

        /// <summary>
        /// File slot 3: with NumberOfFiles at 3 it is the last image built. At 2, Image3 is null
        /// but the File3 values are kept.
        /// </summary>
        [PropertyClassification(0, "Name", new String[] { "New Template", "Template File 3" })]
        [PropertyHiddenByValueComparable("NumberOfFiles", 3, ComparisonType.Below)]
        public String File3Name
        {
            get
            {
                return file3Name;
            }
            set
            {
                file3Name = value;
                OnPropertyChanged("File3Name");
            }
        }
        [PropertyHiddenByValueComparable("NumberOfFiles", 3, ComparisonType.Below)]
        [PropertyClassification(3, "Width", new String[] { "New Template", "Template File 3" })]
        public int File3Width { get; set; }
        [PropertyHiddenByValueComparable("NumberOfFiles", 3, ComparisonType.Below)]
        [PropertyClassification(2, "Height", new String[] { "New Template", "Template File 3" })]
        public int File3Height { get; set; }
        [PropertyHiddenByValueComparable("NumberOfFiles", 3, ComparisonType.Below)]
        [PropertyClassification(3, "Required", new String[] { "New Template", "Template File 3" })]
        public bool File3Required { get; set; }

        /// <summary>
        /// File slot 4: only the name setter notifies; width, height and the required flag are
        /// auto-properties.
        /// </summary>
        [PropertyHiddenByValueComparable("NumberOfFiles", 4, ComparisonType.Below)]
        [PropertyClassification(0, "Name", new String[] { "New Template", "Template File 4" })]
        public String File4Name
        {
            get
            {
                return file4Name;
            }
            set
            {
                file4Name = value;
                OnPropertyChanged("File4Name");
            }
        }
        [PropertyHiddenByValueComparable("NumberOfFiles", 4, ComparisonType.Below)]
        [PropertyClassification(4, "Width", new String[] { "New Template", "Template File 4" })]
        public int File4Width { get; set; }
        [PropertyHiddenByValueComparable("NumberOfFiles", 4, ComparisonType.Below)]
        [PropertyClassification(2, "Height", new String[] { "New Template", "Template File 4" })]
        public int File4Height { get; set; }
        [PropertyHiddenByValueComparable("NumberOfFiles", 4, ComparisonType.Below)]
        [PropertyClassification(3, "Required", new String[] { "New Template", "Template File 4" })]
        public bool File4Required { get; set; }

        /// <summary>
        /// File slot 5 has threshold 5 and is checked when NumberOfFiles is above 4.
        /// </summary>
        [PropertyHiddenByValueComparable("NumberOfFiles", 5, ComparisonType.Below)]
        [PropertyClassification(0, "Name", new String[] { "New Template", "Template File 5" })]
        public String File5Name
        {
            get
            {
                return file5Name;
            }
            set
            {
                file5Name = value;
                OnPropertyChanged("File5Name");
            }
        }
        [PropertyHiddenByValueComparable("NumberOfFiles", 5, ComparisonType.Below)]
        [PropertyClassification(5, "Width", new String[] { "New Template", "Template File 5" })]
        public int File5Width { get; set; }
        [PropertyClassification(2, "Height", new String[] { "New Template", "Template File 5" })]
        [PropertyHiddenByValueComparable("NumberOfFiles", 5, ComparisonType.Below)]
        public int File5Height { get; set; }
        [PropertyClassification(3, "Required", new String[] { "New Template", "Template File 5" })]
        [PropertyHiddenByValueComparable("NumberOfFiles", 5, ComparisonType.Below)]
        public bool File5Required { get; set; }

        /// <summary>
        /// File slot 6: an empty File6Name is a Fatal issue only when NumberOfFiles exceeds 5.
        /// </summary>
        [PropertyHiddenByValueComparable("NumberOfFiles", 6, ComparisonType.Below)]
        [PropertyClassification(0, "Name", new String[] { "New Template", "Template File 6" })]
        public String File6Name
        {
            get
            {
                return file6Name;
            }
            set
            {
                file6Name = value;
                OnPropertyChanged("File6Name");
            }
        }
        [PropertyClassification(6, "Width", new String[] { "New Template", "Template File 6" })]
        [PropertyHiddenByValueComparable("NumberOfFiles", 6, ComparisonType.Below)]
        public int File6Width { get; set; }
        [PropertyHiddenByValueComparable("NumberOfFiles", 6, ComparisonType.Below)]
        [PropertyClassification(2, "Height", new String[] { "New Template", "Template File 6" })]
        public int File6Height { get; set; }
        [PropertyHiddenByValueComparable("NumberOfFiles", 6, ComparisonType.Below)]
        [PropertyClassification(3, "Required", new String[] { "New Template", "Template File 6" })]
        public bool File6Required { get; set; }

        /// <summary>
        /// File slot 7 is built from File7Name, File7Required, File7Width and File7Height.
        /// </summary>
        [PropertyHiddenByValueComparable("NumberOfFiles", 7, ComparisonType.Below)]
        [PropertyClassification(0, "Name", new String[] { "New Template", "Template File 7" })]
        public String File7Name
        {
            get
            {
                return file7Name;
            }
            set
            {
                file7Name = value;
                OnPropertyChanged("File7Name");
            }
        }
        [PropertyHiddenByValueComparable("NumberOfFiles", 7, ComparisonType.Below)]
        [PropertyClassification(7, "Width", new String[] { "New Template", "Template File 7" })]
        public int File7Width { get; set; }
        [PropertyClassification(2, "Height", new String[] { "New Template", "Template File 7" })]
        [PropertyHiddenByValueComparable("NumberOfFiles", 7, ComparisonType.Below)]
        public int File7Height { get; set; }
        [PropertyClassification(3, "Required", new String[] { "New Template", "Template File 7" })]
        [PropertyHiddenByValueComparable("NumberOfFiles", 7, ComparisonType.Below)]
        public bool File7Required { get; set; }

        /// <summary>
        /// File slot 8 has threshold 8 and the default name "File 8".
        /// </summary>
        [PropertyHiddenByValueComparable("NumberOfFiles", 8, ComparisonType.Below)]
        [PropertyClassification(0, "Name", new String[] { "New Template", "Template File 8" })]
        public String File8Name
        {
            get
            {
                return file8Name;
            }
            set
            {
                file8Name = value;
                OnPropertyChanged("File8Name");
            }
        }
        [PropertyHiddenByValueComparable("NumberOfFiles", 8, ComparisonType.Below)]
        [PropertyClassification(8, "Width", new String[] { "New Template", "Template File 8" })]
        public int File8Width { get; set; }
        [PropertyClassification(2, "Height", new String[] { "New Template", "Template File 8" })]
        [PropertyHiddenByValueComparable("NumberOfFiles", 8, ComparisonType.Below)]
        public int File8Height { get; set; }
        [PropertyHiddenByValueComparable("NumberOfFiles", 8, ComparisonType.Below)]
        [PropertyClassification(3, "Required", new String[] { "New Template", "Template File 8" })]
        public bool File8Required { get; set; }

        /// <summary>
        /// File slot 9 is used only when NumberOfFiles is 9 or more.
        /// </summary>
        [PropertyClassification(0, "Name", new String[] { "New Template", "Template File 9" })]
        [PropertyHiddenByValueComparable("NumberOfFiles", 9, ComparisonType.Below)]
        public String File9Name
        {
            get
            {
                return file9Name;
            }
            set
            {
                file9Name = value;
                OnPropertyChanged("File9Name");
            }
        }
        [PropertyHiddenByValueComparable("NumberOfFiles", 9, ComparisonType.Below)]
        [PropertyClassification(9, "Width", new String[] { "New Template", "Template File 9" })]
        public int File9Width { get; set; }
        [PropertyClassification(2, "Height", new String[] { "New Template", "Template File 9" })]
        [PropertyHiddenByValueComparable("NumberOfFiles", 9, ComparisonType.Below)]
        public int File9Height { get; set; }
        [PropertyHiddenByValueComparable("NumberOfFiles", 9, ComparisonType.Below)]
        [PropertyClassification(3, "Required", new String[] { "New Template", "Template File 9" })]
        public bool File9Required { get; set; }

        /// <summary>
        /// File slot 10 is the last one; a count above 10 still yields only Image1 to Image10.
        /// </summary>
        [PropertyHiddenByValueComparable("NumberOfFiles", 10, ComparisonType.Below)]
        [PropertyClassification(0, "Name", new String[] { "New Template", "Template File 10" })]
        public String File10Name
        {
            get
            {
                return file10Name;
            }
            set
            {
                file10Name = value;
                OnPropertyChanged("File10Name");
            }
        }
        [PropertyClassification(10, "Width", new String[] { "New Template", "Template File 10" })]
        [PropertyHiddenByValueComparable("NumberOfFiles", 10, ComparisonType.Below)]
        public int File10Width { get; set; }
        [PropertyHiddenByValueComparable("NumberOfFiles", 10, ComparisonType.Below)]
        [PropertyClassification(2, "Height", new String[] { "New Template", "Template File 10" })]
        public int File10Height { get; set; }
        [PropertyHiddenByValueComparable("NumberOfFiles", 10, ComparisonType.Below)]
        [PropertyClassification(3, "Required", new String[] { "New Template", "Template File 10" })]
        public bool File10Required { get; set; }

        /// <summary>
        /// Template body held as raw bytes and required by its attribute. The type still allows
        /// null, which becomes an empty template string at build time rather than an error.
        /// </summary>
        [RequiredProperty("Template Data is a compulsory field")]
        [FileContentPickerEditor]
        [PropertyClassification(3, "Template Data", new String[] { "New Template", "Template" })]
        public byte[] Content
        {
            get
            {
                return content;
            }
            set
            {
                content = value;
                // Notifies after storing, so bound views can react to a newly picked file.
                OnPropertyChanged("Content");
            }
        }
        /// <summary>
        /// Chosen style sheet name. The editor attribute names its option source "CssDataNames" as
        /// a plain string, so renaming that property breaks the link without a compile error. The
        /// setter raises no event, and when nothing is picked, null is passed on as CssName.
        /// </summary>
        [PropertyClassification( 4, "Cascade Style Sheet", new String[] { "New Template", "Template" })]
        [SelectStringEditor("CssDataNames", SelectStringEditorType.DropdownList, true)]
        public string CssDataName { get; set; }
        /// <summary>
        /// The hide attribute on TemplateList refers to this property by its string name, so the
        /// two have to be renamed together.
        /// </summary>
        [PropertyClassification(5, "Restrict Templates For Sub Pages", new String[] { "New Template", "Template" })]
        public bool RestrictTemplatesForSubPages
        {
            get { return restrictTemplatesForSubPages; }
            // A single-line setter that still notifies, so listeners see the flag change.
            set { restrictTemplatesForSubPages = value; OnPropertyChanged("RestrictTemplatesForSubPages"); }
        }
        /// <summary>
        /// Names of the templates allowed for sub-pages, picked from the list that the StringList
        /// attribute names as "PageTemplates". Its hide attribute compares against
        /// RestrictTemplatesForSubPages. The setter stores the caller's array reference and raises
        /// no event.
        /// </summary>
        [StringList("PageTemplates")]
        [PropertyHiddenByValue("RestrictTemplatesForSubPages", true, false)]
        [PropertyClassification(6, "Page Templates", new String[] { "New Template", "Template" })]
        public String[] TemplateList
        {
            get { return templateList; }
            set { templateList = value; }
        }

        /// <summary>
        /// Option list for TemplateList, hidden from the editor. The first read queries the ORM,
        /// and later reads return the cached array.
        /// </summary>
        [PropertyHidden]
        public String[] PageTemplates
        {
            get
            {
                // A query that finds no templates returns an empty, non-null array. That result is
                // cached too and not fetched again.
                if (pageTemplates == null)
                {
                    this.pageTemplates = this.GetAllTemplates();
                    return pageTemplates;
                }
                else
                {
                    return pageTemplates;
                }
            }
        }

        /// <summary>
        /// Loads every PageTemplate through a new ORM instance and collects each EntityName in the
        /// order Fetch returns them, keeping duplicates. An exception from the fetch reaches the
        /// reader of PageTemplates before the cache is assigned. The cache then stays null, so the
        /// next read tries again.
        /// </summary>
        private string[] GetAllTemplates()
        {
            ORM<PageTemplate> ormPageTemplate = new ORM<PageTemplate>();
            List<String> ptEntityNames = new List<string>();
            foreach (PageTemplate pg in ormPageTemplate.Fetch(false, false))
            {
                ptEntityNames.Add(pg.EntityName);
            }
            return ptEntityNames.ToArray();
        }

        /// <summary>
        /// Default names, assigned before any constructor body runs. Every slot therefore starts
        /// named "Content n" or "File n" and passes the emptiness checks until a user clears it.
        /// </summary>
        private String area1Name = "Content 1";
        private String area2Name = "Content 2";
        private String area3Name = "Content 3";
        private String area4Name = "Content 4";
        private String area5Name = "Content 5";
        private String area6Name = "Content 6";
        private String area7Name = "Content 7";
        private String area8Name = "Content 8";
        private String area9Name = "Content 9";
        private String area10Name = "Content 10";
        private String area11Name = "Content 11";
        private String area12Name = "Content 12";
        private String area13Name = "Content 13";
        private String area14Name = "Content 14";
        private String area15Name = "Content 15";
        private String area16Name = "Content 16";
        private String area17Name = "Content 17";
        private String area18Name = "Content 18";
        private String area19Name = "Content 19";
        private String area20Name = "Content 20";
        /// <summary>
        /// File slot defaults follow the same pattern, using "File n".
        /// </summary>
        private String file1Name = "File 1";
        private String file2Name = "File 2";
        private String file3Name = "File 3";
        private String file4Name = "File 4";
        private String file5Name = "File 5";
        private String file6Name = "File 6";
        private String file7Name = "File 7";
        private String file8Name = "File 8";
        private String file9Name = "File 9";
        private String file10Name = "File 10";

        /// <summary>
        /// Option list for CssDataName, loaded by GetAllCssNames on first read and cached. Like
        /// PageTemplates, it is never refreshed for this instance.
        /// </summary>
        [PropertyHidden]
        public String[] CssDataNames
        {
            get
            {
                if (cssDataNames == null)
                    this.cssDataNames = this.GetAllCssNames();
                return cssDataNames;

            }
        }

        /// <summary>
        /// Builds a PageTemplateData from the current settings. It decodes the template body,
        /// copies the CSS name and sub-page settings, and fills or nulls each of the 20 text slots
        /// and 10 image slots by comparing the slot index with the matching count. Nothing here
        /// validates, so GetValidationIssues has to be called beforehand if invalid settings must
        /// be kept out.
        /// </summary>
        public PageTemplateData BuildPageTemplateData()
        {
            PageTemplateData ptd = new PageTemplateData();
            // Encoding.GetString throws on a null array, so a missing body becomes an empty
            // template instead.
            if (this.Content == null)
                ptd.NVelocityTemplate = "";
            else
                ptd.NVelocityTemplate = Encoding.UTF8.GetString(this.Content);
            ptd.CssName = this.CssDataName;
            ptd.RestrictTemplatesForSubPages = RestrictTemplatesForSubPages;
            // This is the same array reference as TemplateList, so later changes to its elements
            // show in both places.
            ptd.TemplateList = TemplateList;
            // Each TextN is null when NumberOfContentAreas is below N. For example, with a count
            // of 3, Text1 to Text3 get new PageTemplateText objects built from the Area1 to Area3
            // values, and Text4 to Text20 are null. A count of 0 or less leaves all twenty null.
            ptd.Text1 = (NumberOfContentAreas < 1) ? null : new PageTemplateText() { Name = Area1Name, Required = Area1Required, Type = Area1Type };
            ptd.Text2 = (NumberOfContentAreas < 2) ? null : new PageTemplateText() { Name = Area2Name, Required = Area2Required, Type = Area2Type };
            ptd.Text3 = (NumberOfContentAreas < 3) ? null : new PageTemplateText() { Name = Area3Name, Required = Area3Required, Type = Area3Type };
            ptd.Text4 = (NumberOfContentAreas < 4) ? null : new PageTemplateText() { Name = Area4Name, Required = Area4Required, Type = Area4Type };
            ptd.Text5 = (NumberOfContentAreas < 5) ? null : new PageTemplateText() { Name = Area5Name, Required = Area5Required, Type = Area5Type };
            ptd.Text6 = (NumberOfContentAreas < 6) ? null : new PageTemplateText() { Name = Area6Name, Required = Area6Required, Type = Area6Type };
            ptd.Text7 = (NumberOfContentAreas < 7) ? null : new PageTemplateText() { Name = Area7Name, Required = Area7Required, Type = Area7Type };
            ptd.Text8 = (NumberOfContentAreas < 8) ? null : new PageTemplateText() { Name = Area8Name, Required = Area8Required, Type = Area8Type };
            ptd.Text9 = (NumberOfContentAreas < 9) ? null : new PageTemplateText() { Name = Area9Name, Required = Area9Required, Type = Area9Type };
            ptd.Text10 = (NumberOfContentAreas < 10) ? null : new PageTemplateText() { Name = Area10Name, Required = Area10Required, Type = Area10Type };
            ptd.Text11 = (NumberOfContentAreas < 11) ? null : new PageTemplateText() { Name = Area11Name, Required = Area11Required, Type = Area11Type };
            ptd.Text12 = (NumberOfContentAreas < 12) ? null : new PageTemplateText() { Name = Area12Name, Required = Area12Required, Type = Area12Type };
            ptd.Text13 = (NumberOfContentAreas < 13) ? null : new PageTemplateText() { Name = Area13Name, Required = Area13Required, Type = Area13Type };
            ptd.Text14 = (NumberOfContentAreas < 14) ? null : new PageTemplateText() { Name = Area14Name, Required = Area14Required, Type = Area14Type };
            ptd.Text15 = (NumberOfContentAreas < 15) ? null : new PageTemplateText() { Name = Area15Name, Required = Area15Required, Type = Area15Type };
            ptd.Text16 = (NumberOfContentAreas < 16) ? null : new PageTemplateText() { Name = Area16Name, Required = Area16Required, Type = Area16Type };
            ptd.Text17 = (NumberOfContentAreas < 17) ? null : new PageTemplateText() { Name = Area17Name, Required = Area17Required, Type = Area17Type };
            ptd.Text18 = (NumberOfContentAreas < 18) ? null : new PageTemplateText() { Name = Area18Name, Required = Area18Required, Type = Area18Type };
            ptd.Text19 = (NumberOfContentAreas < 19) ? null : new PageTemplateText() { Name = Area19Name, Required = Area19Required, Type = Area19Type };
            // Text20 is the last slot, so a count above 20 fills all twenty and nothing more.
            ptd.Text20 = (NumberOfContentAreas < 20) ? null : new PageTemplateText() { Name = Area20Name, Required = Area20Required, Type = Area20Type };
            // Images follow NumberOfFiles the same way. For example, with 2 files, Image1 and
            // Image2 carry the File1 and File2 name, flag, width and height, and Image3 to Image10
            // are null.
            ptd.Image1 = (NumberOfFiles < 1) ? null : new PageTemplateImage() { Name = File1Name, Required = File1Required, Width = File1Width, Height = File1Height };
            ptd.Image2 = (NumberOfFiles < 2) ? null : new PageTemplateImage() { Name = File2Name, Required = File2Required, Width = File2Width, Height = File2Height };
            ptd.Image3 = (NumberOfFiles < 3) ? null : new PageTemplateImage() { Name = File3Name, Required = File3Required, Width = File3Width, Height = File3Height };
            ptd.Image4 = (NumberOfFiles < 4) ? null : new PageTemplateImage() { Name = File4Name, Required = File4Required, Width = File4Width, Height = File4Height };
            ptd.Image5 = (NumberOfFiles < 5) ? null : new PageTemplateImage() { Name = File5Name, Required = File5Required, Width = File5Width, Height = File5Height };
            ptd.Image6 = (NumberOfFiles < 6) ? null : new PageTemplateImage() { Name = File6Name, Required = File6Required, Width = File6Width, Height = File6Height };
            ptd.Image7 = (NumberOfFiles < 7) ? null : new PageTemplateImage() { Name = File7Name, Required = File7Required, Width = File7Width, Height = File7Height };
            ptd.Image8 = (NumberOfFiles < 8) ? null : new PageTemplateImage() { Name = File8Name, Required = File8Required, Width = File8Width, Height = File8Height };
            ptd.Image9 = (NumberOfFiles < 9) ? null : new PageTemplateImage() { Name = File9Name, Required = File9Required, Width = File9Width, Height = File9Height };
            ptd.Image10 = (NumberOfFiles < 10) ? null : new PageTemplateImage() { Name = File10Name, Required = File10Required, Width = File10Width, Height = File10Height };
            return ptd;
        }



        /// <summary>
        /// Loads every CssData through a new ORM instance and returns their EntityName values in
        /// fetch order. Unlike CssDataNames it caches nothing, so each call queries again.
        /// </summary>
        public string[] GetAllCssNames()
        {
            ORM<CssData> ormCssData = new ORM<CssData>();
            List<String> ctEntityNames = new List<string>();
            foreach (CssData css in ormCssData.Fetch(false, false))
            {
                ctEntityNames.Add(css.EntityName);
            }
            return ctEntityNames.ToArray();
        }

        #region Events
        /// <summary>
        /// Raised by the notifying setters with the name of the changed property.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;
        #endregion
        #region Event Handlers
        /// <summary>
        /// Raises PropertyChanged only when there is a subscriber. Without the null check, an
        /// instance with no listeners would throw a NullReferenceException from every notifying
        /// setter. Because it is protected virtual, a derived class can override how notifications
        /// are sent.
        /// </summary>
        protected virtual void OnPropertyChanged(String propertyName)
        {
            if (this.PropertyChanged != null)
                this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion
        #region Validation

        /// <summary>
        /// Reports a Fatal issue for each slot in use whose name is null or empty, tagged with the
        /// string name of that name property. Whitespace-only names pass, since only IsNullOrEmpty
        /// is tested. Type, Required, Width, Height, Name and Content are not checked here. For
        /// example, NumberOfContentAreas 2 with Area2Name "" and NumberOfFiles 0 gives one issue,
        /// for "Area2Name".
        /// </summary>
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>();
            // The test > 0 is the same as >= 1, which matches BuildPageTemplateData's < 1 for slot
            // 1. Each following line shifts both numbers up by one.
            if (this.NumberOfContentAreas > 0 && String.IsNullOrEmpty(this.Area1Name)) issues.Add(new ValidationIssue(this, "Content Area Name Must Be Provided", "Content Area Name Must Be Provided", BreakLevel.Fatal, "Area1Name"));
            if (this.NumberOfContentAreas > 1 && String.IsNullOrEmpty(this.Area2Name)) issues.Add(new ValidationIssue(this, "Content Area Name Must Be Provided", "Content Area Name Must Be Provided", BreakLevel.Fatal, "Area2Name"));
            if (this.NumberOfContentAreas > 2 && String.IsNullOrEmpty(this.Area3Name)) issues.Add(new ValidationIssue(this, "Content Area Name Must Be Provided", "Content Area Name Must Be Provided", BreakLevel.Fatal, "Area3Name"));
            if (this.NumberOfContentAreas > 3 && String.IsNullOrEmpty(this.Area4Name)) issues.Add(new ValidationIssue(this, "Content Area Name Must Be Provided", "Content Area Name Must Be Provided", BreakLevel.Fatal, "Area4Name"));
            if (this.NumberOfContentAreas > 4 && String.IsNullOrEmpty(this.Area5Name)) issues.Add(new ValidationIssue(this, "Content Area Name Must Be Provided", "Content Area Name Must Be Provided", BreakLevel.Fatal, "Area5Name"));
            if (this.NumberOfContentAreas > 5 && String.IsNullOrEmpty(this.Area6Name)) issues.Add(new ValidationIssue(this, "Content Area Name Must Be Provided", "Content Area Name Must Be Provided", BreakLevel.Fatal, "Area6Name"));
            if (this.NumberOfContentAreas > 6 && String.IsNullOrEmpty(this.Area7Name)) issues.Add(new ValidationIssue(this, "Content Area Name Must Be Provided", "Content Area Name Must Be Provided", BreakLevel.Fatal, "Area7Name"));
            if (this.NumberOfContentAreas > 7 && String.IsNullOrEmpty(this.Area8Name)) issues.Add(new ValidationIssue(this, "Content Area Name Must Be Provided", "Content Area Name Must Be Provided", BreakLevel.Fatal, "Area8Name"));
            if (this.NumberOfContentAreas > 8 && String.IsNullOrEmpty(this.Area9Name)) issues.Add(new ValidationIssue(this, "Content Area Name Must Be Provided", "Content Area Name Must Be Provided", BreakLevel.Fatal, "Area9Name"));
            if (this.NumberOfContentAreas > 9 && String.IsNullOrEmpty(this.Area10Name)) issues.Add(new ValidationIssue(this, "Content Area Name Must Be Provided", "Content Area Name Must Be Provided", BreakLevel.Fatal, "Area10Name"));
            if (this.NumberOfContentAreas > 10 && String.IsNullOrEmpty(this.Area11Name)) issues.Add(new ValidationIssue(this, "Content Area Name Must Be Provided", "Content Area Name Must Be Provided", BreakLevel.Fatal, "Area11Name"));
            if (this.NumberOfContentAreas > 11 && String.IsNullOrEmpty(this.Area12Name)) issues.Add(new ValidationIssue(this, "Content Area Name Must Be Provided", "Content Area Name Must Be Provided", BreakLevel.Fatal, "Area12Name"));
            if (this.NumberOfContentAreas > 12 && String.IsNullOrEmpty(this.Area13Name)) issues.Add(new ValidationIssue(this, "Content Area Name Must Be Provided", "Content Area Name Must Be Provided", BreakLevel.Fatal, "Area13Name"));
            if (this.NumberOfContentAreas > 13 && String.IsNullOrEmpty(this.Area14Name)) issues.Add(new ValidationIssue(this, "Content Area Name Must Be Provided", "Content Area Name Must Be Provided", BreakLevel.Fatal, "Area14Name"));
            if (this.NumberOfContentAreas > 14 && String.IsNullOrEmpty(this.Area15Name)) issues.Add(new ValidationIssue(this, "Content Area Name Must Be Provided", "Content Area Name Must Be Provided", BreakLevel.Fatal, "Area15Name"));
            if (this.NumberOfContentAreas > 15 && String.IsNullOrEmpty(this.Area16Name)) issues.Add(new ValidationIssue(this, "Content Area Name Must Be Provided", "Content Area Name Must Be Provided", BreakLevel.Fatal, "Area16Name"));
            if (this.NumberOfContentAreas > 16 && String.IsNullOrEmpty(this.Area17Name)) issues.Add(new ValidationIssue(this, "Content Area Name Must Be Provided", "Content Area Name Must Be Provided", BreakLevel.Fatal, "Area17Name"));
            if (this.NumberOfContentAreas > 17 && String.IsNullOrEmpty(this.Area18Name)) issues.Add(new ValidationIssue(this, "Content Area Name Must Be Provided", "Content Area Name Must Be Provided", BreakLevel.Fatal, "Area18Name"));
            if (this.NumberOfContentAreas > 18 && String.IsNullOrEmpty(this.Area19Name)) issues.Add(new ValidationIssue(this, "Content Area Name Must Be Provided", "Content Area Name Must Be Provided", BreakLevel.Fatal, "Area19Name"));
            if (this.NumberOfContentAreas > 19 && String.IsNullOrEmpty(this.Area20Name)) issues.Add(new ValidationIssue(this, "Content Area Name Must Be Provided", "Content Area Name Must Be Provided", BreakLevel.Fatal, "Area20Name"));
            // File names use the same pattern against NumberOfFiles, with their own message.
            if (this.NumberOfFiles > 0 && String.IsNullOrEmpty(this.File1Name)) issues.Add(new ValidationIssue(this, "File Name Must Be Provided", "File Name Must Be Provided", BreakLevel.Fatal, "File1Name"));
            if (this.NumberOfFiles > 1 && String.IsNullOrEmpty(this.File2Name)) issues.Add(new ValidationIssue(this, "File Name Must Be Provided", "File Name Must Be Provided", BreakLevel.Fatal, "File2Name"));
            if (this.NumberOfFiles > 2 && String.IsNullOrEmpty(this.File3Name)) issues.Add(new ValidationIssue(this, "File Name Must Be Provided", "File Name Must Be Provided", BreakLevel.Fatal, "File3Name"));
            if (this.NumberOfFiles > 3 && String.IsNullOrEmpty(this.File4Name)) issues.Add(new ValidationIssue(this, "File Name Must Be Provided", "File Name Must Be Provided", BreakLevel.Fatal, "File4Name"));
            if (this.NumberOfFiles > 4 && String.IsNullOrEmpty(this.File5Name)) issues.Add(new ValidationIssue(this, "File Name Must Be Provided", "File Name Must Be Provided", BreakLevel.Fatal, "File5Name"));
            if (this.NumberOfFiles > 5 && String.IsNullOrEmpty(this.File6Name)) issues.Add(new ValidationIssue(this, "File Name Must Be Provided", "File Name Must Be Provided", BreakLevel.Fatal, "File6Name"));
            if (this.NumberOfFiles > 6 && String.IsNullOrEmpty(this.File7Name)) issues.Add(new ValidationIssue(this, "File Name Must Be Provided", "File Name Must Be Provided", BreakLevel.Fatal, "File7Name"));
            if (this.NumberOfFiles > 7 && String.IsNullOrEmpty(this.File8Name)) issues.Add(new ValidationIssue(this, "File Name Must Be Provided", "File Name Must Be Provided", BreakLevel.Fatal, "File8Name"));
            if (this.NumberOfFiles > 8 && String.IsNullOrEmpty(this.File9Name)) issues.Add(new ValidationIssue(this, "File Name Must Be Provided", "File Name Must Be Provided", BreakLevel.Fatal, "File9Name"));
            if (this.NumberOfFiles > 9 && String.IsNullOrEmpty(this.File10Name)) issues.Add(new ValidationIssue(this, "File Name Must Be Provided", "File Name Must Be Provided", BreakLevel.Fatal, "File10Name"));
            // Returns an empty array, not null, when no slot fails.
            return issues.ToArray();
        }
        #endregion

    }
}
