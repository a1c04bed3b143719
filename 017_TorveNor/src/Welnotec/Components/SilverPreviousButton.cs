/*
 * Provides previous-page button components for the form designer: a shared generic base that
 * offers no outcome paths, and three concrete buttons drawn as text, as an image, or as a
 * hyperlink. Each concrete class gives itself a fresh GUID, a name and a requested size in its
 * constructor, then exposes designer-editable properties whose setters raise change notifications,
 * sometimes for dependent properties too. The text and hyperlink buttons resolve their font
 * through GetLabelAttributes with the UseFormFont flag. The image button checks that an image is
 * chosen and adds that image's document to export sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using NorbeTix.UI.Core;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using NorbeTix.UI.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Utilities.Data;
using TorveNor.Utilities.validation.Rules;
using NorbeTix.UI.Core.FormDesignerModel;

namespace Welnotec.Components
{
    /// <summary>
    /// Base for previous buttons; the outcome list is empty, built fresh on each read, and virtual
    /// so a subclass may supply names.
    /// </summary>
    public abstract class BasePreviousButton<T> : ContentBase<T>, ISilverFormOutcomePathProvider, IActionableFormComponent
    {   
        public virtual string[] PossibleOutcomeNames 
        { 
            get
            {
                return new string[0];
            } 
        }
    }
    public class SilverPreviousButton : BasePreviousButton<object>, ITranslate
    {
        #region TextLabelProperties

        /// <summary>
        /// Starts false, so the button uses its own font attributes until UseFormFont is switched
        /// on.
        /// </summary>
        bool useFormFont = false;

        LabelAttributes buttonFontAttributes;

        /// <summary>
        /// Empty text is a fatal validation issue here, whereas the hyperlink variant only warns.
        /// </summary>
        [WritableValue]
        [PropertyClassification(1, "Text", "Data")]
        [EmptyStringRule(BreakLevel.Fatal)]
        [HtmlEncodeValue]
        [TranslateValue]
        [ClientOption]
        public string Text
        {
            get
            {
                return text;
            }
            set
            {
                text = value;
                OnPropertyChanged("Text");
            }
        }

        string text;

        [WritableValue]
        [PropertyClassification(20, "Button Font Attributes", "View")]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        [ClientOption]
        public LabelAttributes TextFont
        {
            get
            {
                // Passes the field by ref, so GetLabelAttributes may read or replace the stored
                // attributes depending on UseFormFont.
                return GetLabelAttributes(UseFormFont, ref buttonFontAttributes);    
            }
            set
            {
                // Null is replaced by fresh default attributes, so the field is not left null
                // after a set.
                if (value == null)
                    buttonFontAttributes = new LabelAttributes();
                else
                    buttonFontAttributes = value;
                OnPropertyChanged("TextFont");
            }
        }

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", "View")]
        public bool UseFormFont
        {
            get
            {
                return useFormFont;
            }
            set
            {
                // Names TextFont too, since the TextFont getter depends on this flag.
                this.ChangeProperty(ref this.useFormFont, value, "UseFormFont", "TextFont");
            }
        }

        [WritableValue]
        [PropertyClassification(40, "Translate Text", "View")]
        public bool Translate
        {
            get
            {
                return this.translate;
            }
            set
            {
                this.ChangeProperty(ref this.translate, value, "Translate");
            }
        }

        private bool translate;

        #endregion //TextLabelProperties

        #region BackgroundColorProperties
        private bool overrideBackgroundColor;

        [WritableValue]
        [PropertyClassification(45, "Override Background Color", "View")]
        [ClientOption]
        public bool OverrideBackgroundColor
        {
            get { return overrideBackgroundColor; }
            set
            {
                // Also names BackgroundColor, whose designer visibility is tied to this flag.
                this.ChangeProperty(ref overrideBackgroundColor, value, "OverrideBackgroundColor", "BackgroundColor");
            }
        }

        private DesignerColor backgroundColor;
        [WritableValue()]
        [PropertyClassification(50, "Background Color", "View")]
        [PropertyHiddenByValue("OverrideBackgroundColor", true, false)]
        [ClientOption]
        public DesignerColor BackgroundColor
        {
            get { return backgroundColor; }
            set
            {
                this.ChangeProperty(ref backgroundColor, value, "BackgroundColor");
            }
        }
        #endregion //BackgroundColorProperties

        string cssClass;
        [WritableValue()]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        [ClientOption]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        public SilverPreviousButton()
        {
            Initialize();
        }

        private void Initialize()
        {
            // Fresh GUID per instance; the caption goes through the Text property and so raises a
            // change notification, and the font starts as a default LabelAttributes.
            ComponentId = Guid.NewGuid().ToString();
            ComponentName = "Previous Button";
            RequestedWidth = 120;
            RequestedHeight = 25;
            Text = "Previous";
            buttonFontAttributes = new LabelAttributes();
        }
    }
    public class SilverImagePreviousButton : BasePreviousButton<object>, IExportable
    {
        /// <summary>
        /// The field itself carries WritableValue and starts empty, so AltText reads as an empty
        /// string until it is set.
        /// </summary>
        [WritableValue]
        private string altText = string.Empty;

        ImageInfo imageInfo;
        string cssClass;

        public SilverImagePreviousButton()
        {
            Initialize();
        }

        private void Initialize()
        {
            ComponentId = Guid.NewGuid().ToString();
            ComponentName = "Image Previous Button";
            RequestedWidth = 120;
            RequestedHeight = 30;
        }

        [WritableValue()]
        [PropertyClassification(1, "Image", "Common Properties")]
        [ClientOption]
        public ImageInfo ImageInfo
        {
            get { return imageInfo; }
            set
            {
                imageInfo = value;
                OnPropertyChanged("ImageInfo");
            }
        }

        [PropertyClassification(2, "Alt Text", "Common Properties")]
        [ClientOption]
        public string AltText
        {
            get
            {
                return altText;
            }

            set
            {
                altText = value;
                OnPropertyChanged("AltText");
            }
        }

        [WritableValue()]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        [ClientOption]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> baseIssues = new List<ValidationIssue>();
            baseIssues.AddRange(base.GetValidationIssues());

            // A missing image is a fatal issue, reported against the ImageInfo property name.
            if (ImageInfo == null)
            {
                baseIssues.Add(new ValidationIssue(ImageInfo, "Image not selected", null, BreakLevel.Fatal, "ImageInfo"));
            }

            return baseIssues.ToArray();
        }

        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            // Copies the incoming entities, so the caller's array is not changed; entities must
            // not be null, as the List constructor throws on null.
            List<IORMEntity> entityList = new List<IORMEntity>(entities);

            // The document is appended only when the helper yields one for the current image;
            // otherwise the copy is returned as is.
            TorveNor.ServiceLayer.Services.Document.Document document = ImageInfoHelper.GetExportEntityFromImageInfo(this.ImageInfo);

            if (document != null)
            {
                entityList.Add(document);
            }

            return entityList.ToArray();
        }
    }
    public class SilverHyperLinkPreviousButton : BasePreviousButton<object>, ITranslate
    {
        #region TextLabelProperties

        bool useFormFont = false;

        LabelAttributes buttonFontAttributes;

        /// <summary>
        /// Text alignment defaults to left horizontally and middle vertically.
        /// </summary>
        LabelAlignment alignment = LabelAlignment.Left;
        LabelVerticalAlignment labelVerticalAlignment = LabelVerticalAlignment.Middle;
        
        string cssClass;



        [WritableValue]
        [PropertyClassification(0, "Name", "Common Properties")]
        public new string ComponentName
        {
            get => base.ComponentName;
            set
            {
                base.ComponentName = value;
                OnPropertyChanged("ComponentName");
                OnPropertyChanged("Text");
            }
        }

        /// <summary>
        /// Empty text only warns here, unlike the fatal rule on SilverPreviousButton.Text; since
        /// Text is the component name, an empty name triggers it.
        /// </summary>
        [WritableValue]
        [PropertyClassification(10, "Text", "View")]
        [EmptyStringRule(BreakLevel.Warning)]
        [TranslateValue]
        [HtmlEncodeValue]
        [ClientOption]
        public string Text
        {
            // Text has no field of its own: it reads and writes ComponentName, so after Initialize
            // the text is "HyperLink Previous Button", and renaming the component changes the
            // shown text.
            get { return ComponentName; }
            set
            {
                ComponentName = value;
                OnPropertyChanged("ComponentName");
                OnPropertyChanged("Text");
            }
        }


        [WritableValue]
        [PropertyClassification(20, "Button Font Attributes", "View")]
        [PropertyHiddenByValue("UseFormFont", true, true)]
        [ClientOption]
        public LabelAttributes TextFont
        {
            get
            {
                // Same resolution as the plain button: the stored attributes are passed by ref
                // together with UseFormFont.
                return GetLabelAttributes(UseFormFont, ref buttonFontAttributes);
            }
            set
            {
                // Null becomes fresh default attributes, keeping the field non-null for the
                // getter.
                if (value == null)
                    buttonFontAttributes = new LabelAttributes();
                else
                    buttonFontAttributes = value;
                OnPropertyChanged("TextFont");
            }
        }

        [WritableValue]
        [PropertyClassification(21, "Show Underline", "View")]
        [ClientOption]
        public ShowUnderlineOptions ShowUnderline
        {
            get { return showUnderline; }
            set
            {
                showUnderline = value;
                OnPropertyChanged("ShowUnderline");
            }
        }
        /// <summary>
        /// Holds the enum's default value until the designer sets it.
        /// </summary>
        private ShowUnderlineOptions showUnderline;

        [WritableValue]
        [PropertyClassification(15, "Use Form Font", "View")]
        [ClientOption]
        public bool UseFormFont
        {
            get
            {
                return useFormFont;
            }
            set
            {
                // Names TextFont as well, because the font getter switches on this flag.
                this.ChangeProperty(ref this.useFormFont, value, "UseFormFont", "TextFont");
            }
        }

        [WritableValue]
        [PropertyClassification(30, "Alignment", "View")]
        [ClientOption]
        public LabelAlignment LabelAlignment
        {
            get
            {
                return this.alignment;
            }
            set
            {
                this.ChangeProperty(ref this.alignment, value, "LabelAlignment");
            }
        }

        [WritableValue]
        [PropertyClassification(40, "Vertical Alignment", "View")]
        [ClientOption]
        public LabelVerticalAlignment LabelVerticalAlignment
        {
            get
            {
                return this.labelVerticalAlignment;
            }
            set
            {
                this.ChangeProperty(ref this.labelVerticalAlignment, value, "LabelVerticalAlignment");
            }
        }

        [WritableValue()]
        [PropertyClassification(-5, "Css Class", "View")]
        [SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList)]
        [ClientOption]
        public string CssClass
        {
            get { return cssClass; }
            set
            {
                cssClass = value;
                OnPropertyChanged("CssClass");
            }
        }

        [WritableValue]
        [PropertyClassification(16, "Translate Text", "View")]
        public bool Translate
        {
            get
            {
                return this.translate;
            }
            set
            {
                this.ChangeProperty(ref this.translate, value, "Translate");
            }
        }

        private bool translate;

        #endregion //TextLabelProperties

        public SilverHyperLinkPreviousButton()
        {
            Initialize();
        }

        private void Initialize()
        {
            // Fresh GUID per instance; the name set here is also the initial Text, and the font
            // starts as a default LabelAttributes.
            ComponentId = Guid.NewGuid().ToString();
            ComponentName = "HyperLink Previous Button";
            RequestedWidth = 160;
            RequestedHeight = 20;
            buttonFontAttributes = new LabelAttributes();
        }
    }
}
