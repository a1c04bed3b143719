/*
 * Configures and supplies the content of a form component that shows HTML from one of three
 * sources: fixed static HTML, a named data item, or a URL that is either typed in or read from a
 * data item. Property setters raise change notifications, including for the computed flags
 * ShowDialogSettings and ShowUrlData, which depend on other settings. At runtime, ConsumeData or
 * SetControlValue uses Source to pick a value from incoming data and stores it in ValueObject.
 * ControlValues then exposes that value keyed by ComponentId. InputData declares the one string
 * input the current settings need, and GetValidationIssues reports required settings that are
 * missing or malformed for the chosen Source.
 */
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Form;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Utilities.Data;
using TorveNor;
using TorveNor.ServiceLayer.Services.ContextData;

namespace Welnotec.Components
{
	/// <summary>
	/// This allows you to show static text or text pulled form a URL link
	/// </summary>
	[CategoryClassification(0, new string[1] { "Source" })]
	[CategoryClassification(1, new string[1] { "Display Mode" })]
	[CategoryClassification(2, new string[1] { "Dialog Display" })]
	[Writable]
	public class SilverHtmlDisplay : ContentBase<object>, ISilverFormDataConsumer, IDataConsumer
	{
		private const string DISPLAY_CATEGORY = "Display Mode";
		private const string SOURCE_CATEGORY = "Source";
		private const string DIALOG_CATEGORY = "Dialog Display";
		private HtmlSourceEnum source;
		private HtmlDisplayModeInSL slDisplayType;
		private HtmlDisplayModeInMVC mvcDisplayType;
		private HtmlDisplayUrlSource displayUrlSource;
		private string linkName;
		private bool useFormFont;
		private LabelAttributes linkFontAttributes;
		private string url;
		private string urlDataName;
		private bool isRelativeToBaseURL;
		private bool isChromeless;
		private string staticHtml;
		private string dataName;
		private string cssClass;
		// Default dialog size is 800 wide by 600 high; the PopupHeight and PopupWidth setters can
		// change it.
		private int popupHeight=600;
		private int popupWidth=800;

		public SilverHtmlDisplay()
		{
			Initialize();
		}

		private void Initialize()
		{
			// Each instance gets a fresh GUID string, and ControlValues uses it as the key of the
			// value this component reports.
			ComponentId = Guid.NewGuid().ToString();
			ComponentName = "HTMLDisplay";
			RequestedWidth = 200;
			RequestedHeight = 50;

			linkFontAttributes = new LabelAttributes();
		}

		[PropertyClassification(0, "Display Mode In Silverlight Portal", new string[] { DISPLAY_CATEGORY })]
		[PropertyHidden]
		[WritableValue]
		[EnumEditor(SelectStringEditorType.RadioList, true)]
		public HtmlDisplayModeInSL SLDisplayMode
		{
			get
			{
				return slDisplayType;
			}
			set
			{
				// ShowDialogSettings reads this value, so a change to it is announced as well.
				slDisplayType = value;
				OnPropertyChanged("SLDisplayMode");
				OnPropertyChanged("ShowDialogSettings");
			}
		}

		[PropertyClassification(1, "Display Mode In Html Portal", new string[] { DISPLAY_CATEGORY })]
		[ClientOption]
		[WritableValue]
		[EnumEditor(SelectStringEditorType.RadioList, true)]
		[PropertyHiddenByValue("Source", HtmlSourceEnum.URL, true)]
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

		[PropertyClassification(1, "Display Mode In Html Portal", new string[] { DISPLAY_CATEGORY })]
		[EnumEditor(SelectStringEditorType.RadioList, true)]
		[PropertyHiddenByValue("Source", HtmlSourceEnum.URL, false)]
		public HtmlDisplayModeInSL MvcDisplayModeExceptStaticURL
		{
			get
			{
				// The mode is mapped by enum member name: if the name of MvcDisplayMode also
				// exists in HtmlDisplayModeInSL, that member is returned; otherwise the result
				// falls back to Inline.
				HtmlDisplayModeInSL returnValue;
				if (Enum.TryParse(MvcDisplayMode.ToString(), out returnValue))
					return returnValue;

				return HtmlDisplayModeInSL.Inline;
			}
			set
			{
				// The reverse mapping also goes by name, ignoring case, and writes through
				// MvcDisplayMode so that its notifications fire; Enum.Parse throws
				// ArgumentException if the name has no match in HtmlDisplayModeInMVC.
				MvcDisplayMode = (HtmlDisplayModeInMVC)Enum.Parse(typeof(HtmlDisplayModeInMVC), value.ToString(), true);
			}
		}

		/// <summary>
		/// The Html Source Type: URL, Data, or Static
		/// </summary>
		[PropertyClassification(10, "Source Type", new string[] { "Common Properties" })]
		[ClientOption]
		[WritableValue]
		public HtmlSourceEnum Source
		{
			get
			{
				return source;
			}
			set
			{
				source = value;
				// SOURCE_CATEGORY holds "Source", the same text as this property's name, so the
				// notification goes out under the property name; ShowUrlData depends on Source and
				// is announced too.
				OnPropertyChanged(SOURCE_CATEGORY);
				OnPropertyChanged("ShowUrlData");
			}
		}

		/// <summary>
		/// URL Source is either a 'Data' source or a 'Static URL' source.
		/// </summary>
		[PropertyClassification(11, "Url Source", new string[] { "Common Properties" })]
		[PropertyHiddenByValue("Source", HtmlSourceEnum.URL, false)]
		[WritableValue]
		public HtmlDisplayUrlSource UrlSource
		{
			get
			{
				return displayUrlSource;
			}
			set
			{
				displayUrlSource = value;
				// ShowUrlData also depends on UrlSource, so a change here is announced for it as
				// well.
				OnPropertyChanged("UrlSource");
				OnPropertyChanged("ShowUrlData");
			}
		}

		[PropertyClassification(-5, "Css Class", new string[] { "View" })]
		[WritableValue]
		[SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
		[ClientOption]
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

		/// <summary>
		/// Determines whether the Dialog Display Settings fields will show, depending on the chosen Display Mode
		/// </summary>
		[PropertyHidden]		
		public bool ShowDialogSettings
		{
			get
			{
				// True when either portal's display mode is Dialog; for example, SL Inline with
				// MVC Dialog still gives true.
				return SLDisplayMode == HtmlDisplayModeInSL.Dialog
					|| MvcDisplayMode == HtmlDisplayModeInMVC.Dialog;
			}
		}

		[PropertyHidden]
		public bool ShowUrlData
		{
			get
			{
				// Both conditions must hold: a Data URL source is ignored unless Source is URL.
				return Source == HtmlSourceEnum.URL
					&& UrlSource == HtmlDisplayUrlSource.Data;
			}
		}

		/// <summary>
		/// The text to be displayed before being clicked to do the action
		/// </summary>
		[PropertyClassification(1, "Link Name", new string[] { "Common Properties" })]
		[ClientOption]
		[WritableValue]
		public string LinkName
		{
			get 
			{
				// An empty or null name is replaced with "Open" and stored in the field when read,
				// without any change notification, so a blank value set by the caller reads back
				// as "Open".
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

		[PropertyClassification(20, "Link Font Attributes", new string[] { "View" })]
		[PropertyHiddenByValue("UseFormFont", true, true)]
		[ClientOption]
		[WritableValue]
		public LabelAttributes LinkFontAttributes
		{
			get
			{
				// The field is passed by reference, so the helper can replace the stored
				// attributes while choosing what to return based on useFormFont.
				return GetLabelAttributes(useFormFont, ref linkFontAttributes);
			}
			set
			{
				// A null assignment is swapped for a new empty LabelAttributes, so the field is
				// not left null by this setter.
				if (value == null)
					linkFontAttributes = new LabelAttributes();
				else
					linkFontAttributes = value;
				OnPropertyChanged("LinkFontAttributes");
			}
		}

		/// <summary>
		/// True if the labelFontAttributes values ignored.
		/// </summary>
		[PropertyClassification(15, "Use Form Font", new string[] { "View" })]
		[WritableValue]
		public bool UseFormFont
		{
			get
			{
				return useFormFont;
			}
			set
			{
				// LinkFontAttributes is notified along with UseFormFont because its getter reads
				// useFormFont.
				ChangeProperty(ref useFormFont, value, new string[] { "UseFormFont", "LinkFontAttributes" });
			}
		}

		/// <summary>
		/// The Height of the Popup Window (if its a popup)
		/// </summary>
		[PropertyClassification(1, "Window Height", new string[] { DIALOG_CATEGORY, "View" })]	
		[ClientOption]
		[WritableValue]
		public int PopupHeight
		{
			get
			{
				return popupHeight;
			}
			set
			{
				// An assignment of the same value returns early, so no notification is raised.
				if (popupHeight == value)
					return;

				popupHeight = value;
				OnPropertyChanged("PopupHeight");
			}
		}

		/// <summary>
		/// The Width of the Popup Window (if its a popup)
		/// </summary>
		[PropertyClassification(2, "Window width", new string[] { DIALOG_CATEGORY, "View" })]		
		[ClientOption]
		[WritableValue]
		public int PopupWidth
		{
			get
			{
				return popupWidth;
			}
			set
			{
				if (popupWidth == value)
					return;

				popupWidth = value;
				OnPropertyChanged("PopupWidth");
			}
		}

		/// <summary>
		/// Whether the control should be displayed without the Titlebar
		/// </summary>
		[PropertyClassification(3, "Is Chromeless", new string[] { DIALOG_CATEGORY, "View" })]
		[ClientOption]
		[WritableValue]
		[PropertyHidden]
		public bool IsChrome
		{
			get
			{
				return isChromeless;
			}
			set
			{
				// The property is named IsChrome but is backed by isChromeless, and it notifies
				// under "IsChrome".
				if (isChromeless == value)
					return;

				isChromeless = value;
				OnPropertyChanged("IsChrome");
			}
		}

		/// <summary>
		/// The URL string
		/// </summary>
		[PropertyClassification(31, "URL", new string[] { "Common Properties" })]
		[PropertyHiddenByValue("ShowUrlData", false, false)]
		[PropertyHiddenByValue("Source", HtmlSourceEnum.URL, false)]
		[WritableValue]
		public string URL
		{
			get
			{
				return url;
			}
			set
			{
				url = value;
				OnPropertyChanged("URL");
			}
		}


		/// <summary>
		/// The URLDataName if we're getting the URL from a variable
		/// </summary>
		[PropertyClassification(31, "URL DataName", new string[] { "Common Properties" })]
		[PropertyHiddenByValue("ShowUrlData", true, false)]
		[PropertyHiddenByValue("Source", HtmlSourceEnum.URL, false)]
		[WritableValue]
		[ClientOption]
		[FormDataPickerEditor(false)]
		public string UrlDataName
		{
			get
			{
				return urlDataName;
			}
			set
			{
				urlDataName = value;
				OnPropertyChanged("UrlDataName");
			}
		}

		/// <summary>
		/// Whether the Url is relative to the Base URL of the environemnt
		/// </summary>
		[PropertyClassification(32, "Is Relative To Base", new string[] { "Common Properties" })]
		[PropertyHiddenByValue("Source", HtmlSourceEnum.URL, false)]
		[WritableValue]
		[ClientOption]
		public bool RelativeToBaseURL
		{
			get
			{
				return isRelativeToBaseURL;
			}
			set
			{
				if (isRelativeToBaseURL == value)
					return;

				isRelativeToBaseURL = value;
				OnPropertyChanged("RelativeToBaseURL");
			}
		}

		/// <summary>
		/// The name of a data item in scope that is holding the value that you want to diaplay in the HTML
		/// </summary>
		[PropertyClassification(31, "HTML from Data", new string[] { "Common Properties" })]
		[PropertyHiddenByValue("Source", HtmlSourceEnum.Data, false)]
		[WritableValue]
		[ClientOption]
		[FormDataPickerEditor(false)]
		public string DataName
		{
			get
			{
				return dataName;
			}
			set
			{
				dataName = value;
				OnPropertyChanged("DataName");
			}
		}

		/// <summary>
		/// The value, hard codede, that is the HTML to be displayed.
		/// </summary>
		[PropertyClassification(31, "Static HTML", new string[] { "Common Properties" }), RichTextInputEditor(true)]
		[PropertyHiddenByValue("Source", HtmlSourceEnum.Static, false)]
		[WritableValue]
		public string StaticHtml
		{
			get
			{
				return staticHtml;
			}
			set
			{
				staticHtml = value;
				OnPropertyChanged("StaticHtml");
			}
		}

		#region ISilverFormDataConsumer Members

		public object ConsumeDataReturnValue { get; set; }

		/// <summary>
		/// Sets this object's ValueObject based on the Source Type and the given data
		/// </summary>
		/// <param name="data"></param>
		public void ConsumeData(IDictionary<string, object> data)
		{
			// A Data source is used only when DataName is non-blank and present in data; otherwise
			// control drops to the URL and Static tests, which fail for a Data source, so
			// ValueObject stays unchanged.
			if (Source == HtmlSourceEnum.Data
				&& !string.IsNullOrWhiteSpace(DataName)
				&& data.ContainsKey(DataName))
			{
				var value = data[DataName];
				// The `as string` cast turns a non-string value into null; for example,
				// data["Body"] = 42 sets ValueObject to null.
				ValueObject = value as string;
			}
			else if (Source == HtmlSourceEnum.URL)
			{
				string theURL = null;

				if (UrlSource == HtmlDisplayUrlSource.Data
					&& !string.IsNullOrWhiteSpace(UrlDataName)
					&& data.ContainsKey(UrlDataName))
				{
					// A value that is present but not a string becomes null here and is then
					// skipped by the blank check below.
					theURL = data[UrlDataName] as string;
				}
				else if (UrlSource == HtmlDisplayUrlSource.Static)
				{
					theURL = URL;
				}

				// ValueObject is replaced only by a non-blank URL; a missing key, a blank
				// UrlDataName or a blank static URL keeps the previous value.
				if (!string.IsNullOrWhiteSpace(theURL))
				{
					ValueObject = theURL;
				}
			}
			else if (Source == HtmlSourceEnum.Static)
			{
				// The static HTML is assigned even when it is null or empty, and data is not read
				// in this case.
				ValueObject = StaticHtml;
			}
		}

		#endregion

		#region IControlTypeExtension Members

		/// <summary>
		/// Returns the IControlData for this control.
		/// </summary>
		[PropertyHidden]
		public override DataPair[] ControlValues
		{
			get
			{
				// Exactly one pair is returned, holding whatever ValueObject currently contains,
				// including null.
				return new DataPair[] { new(ComponentId, ValueObject ) };
			}
		}

		/// <summary>
		/// same as ConsumeData above, but for IControlTypeExtension
		/// </summary>
		/// <param name="dataDictionary"></param>
		public override void SetControlValue(FormDataDictionary dataDictionary)
		{
			// A null or empty dictionary is a no-op, so the previous value is kept.
			if (dataDictionary == null || dataDictionary.Count == 0)
				return;

			if (Source == HtmlSourceEnum.Data)
			{
				if (!String.IsNullOrEmpty(DataName))
				{
					Object value = dataDictionary[DataName];
					if (value != null)
					{
						// Unlike ConsumeData, this branch stores the raw object rather than
						// casting it to string, and a null entry leaves ValueObject unchanged.
						ValueObject = value;
					}
				}
			}
			else if (Source == HtmlSourceEnum.URL)
			{
				// Only a Data URL source is read here; static URLs and the Static source are not
				// handled, so their ValueObject is not changed by this method.
				if (UrlSource == HtmlDisplayUrlSource.Data && !String.IsNullOrEmpty(UrlDataName))
				{
					Object value = dataDictionary[UrlDataName];
					if (value != null)
					{
						ValueObject = value as string;
					}
				}
			}
		}

		#endregion

		public DataDescription[] InputData
		{
			get
			{
				// The Data branch is tested first, but the two branches cannot both apply, because
				// ShowUrlData requires Source to be URL. At most one string input is described,
				// and null, not an empty array, is returned when neither applies.
				if (Source == HtmlSourceEnum.Data
					&& !String.IsNullOrEmpty(DataName))
				{
					DataDescription[] dataPins = new DataDescription[1];
					// The name comes from the dataName field, which is the same value as DataName.
					dataPins[0] = new DataDescription((QuameVex)typeof(string), dataName, false, false, true);
					return dataPins;
				}

				if (ShowUrlData 
					&& !String.IsNullOrEmpty(UrlDataName))
				{
					DataDescription[] dataPins = new DataDescription[1];
					dataPins[0] = new DataDescription((QuameVex)typeof(string), UrlDataName, false, false, true);
					return dataPins;
				}
				
				return null;
			}
		}

		/// <summary>
		/// makes sure that the requiired settings are set based on the Source and Display Type
		/// </summary>
		/// <returns></returns>
		public override ValidationIssue[] GetValidationIssues()
		{
			List<ValidationIssue> issues = new List<ValidationIssue>();
			// Issues from the base class come first, followed by the source-specific ones.
			issues.AddRange(base.GetValidationIssues());

			switch (Source)
			{
				case HtmlSourceEnum.URL:
					if (UrlSource == HtmlDisplayUrlSource.Static)
					{
						if (String.IsNullOrEmpty(URL))
							issues.Add(new ValidationIssue(this, "URL must be supplied", null, BreakLevel.Fatal, "URL"));
						else
						{
							if (!isRelativeToBaseURL && !url.StartsWith("http://", StringComparison.Ordinal) && !url.StartsWith("https://", StringComparison.Ordinal))
								issues.Add(new ValidationIssue(this, "Protocol must be included in absolute URLs (http://)", null, BreakLevel.Fatal, "URL"));
							// URL is known to be non-empty here, so Substring(0, 1) cannot fail.
							// For example, with the relative setting on, "/reports" passes and
							// "reports" is flagged.
							if (isRelativeToBaseURL && url.Substring(0, 1) != "/")
								issues.Add(new ValidationIssue(this, "A leading slash must be included in relative URLs.", null, BreakLevel.Fatal, "URL"));
						}
					}
					else
					{
						// This branch covers every UrlSource other than Static, and for those only
						// the data name is required.
						if (String.IsNullOrEmpty(UrlDataName))
							issues.Add(new ValidationIssue(this, "URL Data name must be supplied", null, BreakLevel.Fatal, "UrlDataName"));
					}
					break;
				case HtmlSourceEnum.Data:
					if (String.IsNullOrEmpty(DataName))
						issues.Add(new ValidationIssue(this, "DataName must be supplied", null, BreakLevel.Fatal, "DataName"));
					break;
				case HtmlSourceEnum.Static:
					if (String.IsNullOrEmpty(StaticHtml))
						issues.Add(new ValidationIssue(this, "HTML must be supplied", null, BreakLevel.Fatal, "StaticHtml"));
					// Source values without a case add no issues of their own.
					break;
			}
							
			return issues.ToArray();
		}
	}
}
