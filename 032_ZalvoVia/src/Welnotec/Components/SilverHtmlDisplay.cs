/*
 * Configures a component that shows HTML from a static URL, from form data, or from markup written
 * in the designer, either inline or in a dialog. Setters raise change events both for themselves
 * and for the derived ShowDialogSettings and ShowUrlData flags, so that visibility attributes
 * keyed on those flags are re-evaluated. The display mode is stored once, in MvcDisplayMode, and
 * MvcDisplayModeExceptStaticURL exposes it through the HtmlDisplayModeInSL enum by matching member
 * names. LinkName and LinkFontAttributes substitute defaults when they are unset.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using NorbeTix.UI.Utilities;

namespace Welnotec.Components
{
	[Writable]
	[CategoryClassification(0, "Source")]
	[CategoryClassification(1, "Display Mode")]
	[CategoryClassification(2, "Dialog Display")]
	public class SilverHtmlDisplay : ContentBase<object>
	{
		private const string DISPLAY_CATEGORY = "Display Mode";
		/// <summary>
		/// Besides naming a category, this value is also the property name that the Source setter
		/// passes to OnPropertyChanged. Changing the text therefore changes that notification.
		/// </summary>
		private const string SOURCE_CATEGORY = "Source";
		private const string DIALOG_CATEGORY = "Dialog Display";
		#region Public Writable Properties
		private HtmlSourceEnum source;
		private HtmlDisplayModeInSL slDisplayType;
		private HtmlDisplayModeInMVC mvcDisplayType;
		private HtmlDisplayUrlSource displayUrlSource;
		private string linkName;
		private LabelAttributes linkFontAttributes;
		/// <summary>
		/// These are the defaults: the link keeps its own font, the dialog has chrome, and the
		/// popup is 800 wide by 600 high.
		/// </summary>
		private bool useFormFont = false;
		private bool isChromeless = false;
		private int popupHeight = 600;
		private int popupWidth = 800;
		private string url;
		private string urlDataName;
		private bool isRelativeToBaseURL;
		private string staticHtml;
		private string dataName;
		private string cssClass;
		[PropertyHidden]
		[WritableValue]
		[PropertyClassification(0, "Display Mode In Silverlight Portal", new[] { DISPLAY_CATEGORY })]
		[EnumEditor(SelectStringEditorType.DropdownList, true)]
		public HtmlDisplayModeInSL SLDisplayMode
		{
			get
			{
				return slDisplayType;
			}
			set
			{
				// ShowDialogSettings reads this mode, so it is re-announced as well.
				slDisplayType = value;
				OnPropertyChanged("SLDisplayMode");
				OnPropertyChanged("ShowDialogSettings");
			}
		}

		[ClientOption]
		[WritableValue]
		[PropertyClassification(1, "Display Mode In Html Portal", new[] { DISPLAY_CATEGORY })]
		[EnumEditor(SelectStringEditorType.DropdownList, true)]
		[PropertyHiddenByValue("Source", HtmlSourceEnum.Static)]
		public HtmlDisplayModeInMVC MvcDisplayMode
		{
			get
			{
				return mvcDisplayType;
			}
			set
			{
				mvcDisplayType = value;
				OnPropertyChanged("MvcDisplayMode");
				OnPropertyChanged("ShowDialogSettings");
			}
		}

        
        /// <summary>
        /// It has no field of its own. Both the getter and the setter go through MvcDisplayMode.
        /// </summary>
        [PropertyClassification(1, "Display Mode In Html Portal", new[] { DISPLAY_CATEGORY })]
        [EnumEditor(SelectStringEditorType.DropdownList, true)]
        [PropertyHiddenByValue("Source", HtmlSourceEnum.Static, false)]
        public HtmlDisplayModeInSL MvcDisplayModeExceptStaticURL
        {
            get
            {
                HtmlDisplayModeInSL value;
                // The conversion is by member name. An MVC value named DisplayInDialog maps to the
                // SL DisplayInDialog, and any MVC name with no SL counterpart falls back to
                // DisplayInline.
                if (Enum.TryParse<HtmlDisplayModeInSL>(this.MvcDisplayMode.ToString(), out value))
                    return value;
                else return HtmlDisplayModeInSL.DisplayInline;
            }
            set
            {
                // Parsing ignores case, and it throws ArgumentException when the SL name has no
                // member in HtmlDisplayModeInMVC.
                this.MvcDisplayMode = (HtmlDisplayModeInMVC)Enum.Parse(typeof(HtmlDisplayModeInMVC), value.ToString(), true);
            }
        }

		[ClientOption]
		[WritableValue]
		[PropertyClassification(10, "Source Type", new[] { "Common Properties" })]
		public HtmlSourceEnum Source
		{
			get
			{
				return source;
			}
			set
			{
				source = value;
                // The constant's value is "Source", so this announces the property itself.
                // ShowUrlData follows because it depends on Source.
                this.OnPropertyChanged(SOURCE_CATEGORY);
				this.OnPropertyChanged("ShowUrlData");
			}
		}

		[WritableValue]
		[PropertyHiddenByValue("Source", HtmlSourceEnum.Static, false)]
		[PropertyClassification(11, "Url Source", new[] { "Common Properties" })]
		public HtmlDisplayUrlSource UrlSource
		{
			get
			{
				return displayUrlSource;
			}
			set
			{
				displayUrlSource = value;
				OnPropertyChanged("UrlSource");
				// ShowUrlData also depends on UrlSource.
				OnPropertyChanged("ShowUrlData");
			}
		}

		[WritableValue]
		[PropertyClassification(-5, "Css Class", new[] { "View" })]
		[SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
		public string CssClass
		{
			get
			{
				return cssClass;
			}
			set
			{
				cssClass = value;
				OnPropertyChanged("CssClass");
			}
		}

		[PropertyHidden]
		public bool ShowDialogSettings
		{
			get
			{
				// It is true if either portal is set to show a dialog, so the dialog settings
				// apply whenever one of them uses it.
				return (SLDisplayMode == HtmlDisplayModeInSL.DisplayInDialog || MvcDisplayMode == HtmlDisplayModeInMVC.DisplayInDialog);
			}
		}

		[PropertyHidden]
		public bool ShowUrlData
		{
			get
			{
				// It is true only for a Static source whose URL is calculated from input. URL and
				// UrlDataName key their visibility on this flag with opposite values.
				return (Source == HtmlSourceEnum.Static &&
				        UrlSource == HtmlDisplayUrlSource.InputCalculatedURL);
			}
		}

		[WritableValue]
		[PropertyClassification(1, "Link Name", new[] { "Common Properties" })]
		public string LinkName
		{
			get
			{
				// A null or empty name is replaced by "Open" and stored, so setting "" reads back
				// as "Open". No change event is raised for that substitution.
				if (string.IsNullOrEmpty(linkName))
					linkName = "Open";
				return linkName;
			}
			set
			{
				linkName = value;
				OnPropertyChanged("LinkName");
			}
		}

		[WritableValue]
		[PropertyClassification(20, "Link Font Attributes", new[] {"View"})]
		[PropertyHiddenByValue("UseFormFont", true)]
		public LabelAttributes LinkFontAttributes
		{
			get { return GetLabelAttributes(useFormFont, ref linkFontAttributes); }
			set
			{
				// A null value becomes a fresh LabelAttributes, so after any set the field is not
				// null.
				if (value == null)
					linkFontAttributes = new LabelAttributes();
				else
					linkFontAttributes = value;
				OnPropertyChanged("LinkFontAttributes");
			}
		}

		[WritableValue]
		[PropertyClassification(15, "Use Form Font", new[] {"View"})]
		public bool UseFormFont
		{
			get { return useFormFont; }
			set
			{
				// LinkFontAttributes is named here as well, because its getter depends on
				// useFormFont.
				ChangeProperty(ref useFormFont, value, "UseFormFont", "LinkFontAttributes");
			}
		}

		[ClientOption]
		[WritableValue]
		[PropertyClassification(1, "Window Height", new[] { "Dialog Display", "View" })]
		public int PopupHeight
		{
			get { return popupHeight; }
			set
			{
				// Assigning the current value returns early without an event. For example, setting
				// 600 on a fresh instance raises nothing.
				if (popupHeight == value)
					return;
				popupHeight = value;
				OnPropertyChanged("PopupHeight");
			}
		}

		[ClientOption]
		[WritableValue]
		[PropertyClassification(2, "Window width", new[] { "Dialog Display", "View" })]
		public int PopupWidth
		{
			get { return popupWidth; }
			set
			{
				if (popupWidth == value)
					return;
				popupWidth = value;
				OnPropertyChanged("PopupWidth");
			}
		}

		[ClientOption]
		[WritableValue]
		[PropertyClassification(3, "Is Chromeless", new[] { "Dialog Display", "View" })]
		public bool IsChrome
		{
			// It reads and writes isChromeless unchanged, so true means the dialog is chromeless
			// despite the property's name.
			get { return isChromeless; }
			set
			{
				if (isChromeless == value)
					return;
				isChromeless = value;
				OnPropertyChanged("IsChrome");
			}
		}

		[WritableValue]
		[PropertyHiddenByValue("ShowUrlData", false, false)]
		[PropertyHiddenByValue("Source", HtmlSourceEnum.Static, false)]
		[PropertyClassification(31, "URL", new[] { "Common Properties" })]
		public string URL
		{
			get { return url; }
			set
			{
				url = value;
				OnPropertyChanged("URL");
			}
		}

		[ClientOption]
		[WritableValue]
		[PropertyHiddenByValue("ShowUrlData", true, false)]
		[PropertyHiddenByValue("Source", HtmlSourceEnum.Static, false)]
		[PropertyClassification(31, "URL DataName", new[] { "Common Properties" })]
		[FormDataPickerEditor]
		public string UrlDataName
		{
			get { return urlDataName; }
			set
			{
				urlDataName = value;
				OnPropertyChanged("UrlDataName");
			}
		}

		[ClientOption]
		[WritableValue]
		[PropertyClassification(32, "Is Relative To Base", new[] { "Common Properties" })]
		[PropertyHiddenByValue("Source", HtmlSourceEnum.Static, false)]
		public bool RelativeToBaseURL
		{
			get { return isRelativeToBaseURL; }
			set
			{
				// As with the popup size, an unchanged value raises no event.
				if (isRelativeToBaseURL == value)
					return;
				isRelativeToBaseURL = value;
				OnPropertyChanged("RelativeToBaseURL");
			}
		}

		[ClientOption]
		[WritableValue]
		[PropertyHiddenByValue("Source", HtmlSourceEnum.Data, false)]
		[PropertyClassification(31, "HTML from Data", new[] { "Common Properties" })]
		[FormDataPickerEditor]
		public string DataName
		{
			get { return dataName; }
			set
			{
				dataName = value;
				OnPropertyChanged("DataName");
			}
		}

		[WritableValue]
		[PropertyHiddenByValue("Source", HtmlSourceEnum.YourDefine, false)]
		[PropertyClassification(31, "Static HTML", new[] { "Common Properties" })]
		[RichTextInputEditor(true)]
		public string StaticHtml
		{
			get { return staticHtml; }
			set
			{
				staticHtml = value;
				OnPropertyChanged("StaticHtml");
			}
		}
		#endregion
	}
}
