/*
 * Holds the design-time settings of a page part that shows HTML, exposed as attributed properties
 * grouped into Source, Display Mode and Dialog Display categories plus a View group. The Source
 * value picks which of the URL, URL parameter, selection bus parameter, flow or static HTML
 * properties applies, and the attributes tie each of those editors' visibility to it. Setters
 * raise change notifications by property name. ShowDialogSettings and ShowRelativeToBaseURL have
 * no fields and are computed from the stored source and display modes on every read.
 */
using System;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using NorbeTix.UI.Controls;
using NorbeTix.UI.Utilities;
using TorveNor.Design;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Properties.Attributes;

namespace Welnotec.Components.Page
{
	[Writable()]
	[CategoryClassification( 0,"Source")]
	[CategoryClassification( 1,"Display Mode")]
	[CategoryClassification( 2,"Dialog Display")]
	public class DisplayHtmlSilverPart : SilverPart
	{
		#region Variables
		
		private const string DISPLAY_CATEGORY = "Display Mode";
		/// <summary>
		/// The category names double as notification names: Source's setter raises SOURCE_CATEGORY,
		/// whose value "Source" matches the property name.
		/// </summary>
		private const string SOURCE_CATEGORY = "Source";
		private const string DIALOG_CATEGORY = "Dialog Display";
		
		private bool useFormFont = false;

		private HtmlSourceEnum source;
		
		/// <summary>
		/// One display mode is kept for each portal kind, and ShowDialogSettings is true when
		/// either of them is Dialog.
		/// </summary>
		private HtmlDisplayModeInSL slDisplayType ;
		private HtmlDisplayModeInMVC mvcDisplayType ;
		
		private string linkName ;
		
		private LabelAttributes linkFontAttributes ;
		
		/// <summary>
		/// Backs IsChrome. The popup window defaults to 800 wide by 600 high and is not chromeless.
		/// </summary>
		private bool isChromeless = false;
		private int popupHeight = 600;
		private int popupWidth =800;
		
		private string urlParameter;
		private string url;
		private bool isRelativeToBaseURL;
		private string staticHtml;
		private string flowId;
		private string selectionBusParameter;
		private string cssClass;
		
		/// <summary>
		/// Where the displayed HTML comes from
		/// </summary>
		[WritableValue]
		[PropertyClassificationAttribute( 0, "Source Type", SOURCE_CATEGORY)]
		public HtmlSourceEnum Source { get { return source; } set { this.source = value;OnPropertyChanged(SOURCE_CATEGORY);   } }
		
		/// <summary>
		/// SLDisplayType
		/// </summary>
		[WritableValue]
		[PropertyClassificationAttribute( 0, "Display Mode In Silverlight Portal", DISPLAY_CATEGORY)]
		[EnumEditor(SelectStringEditorType.DropdownList, true)]
		public HtmlDisplayModeInSL SLDisplayMode { get { return slDisplayType; } set { this.slDisplayType = value;OnPropertyChanged("SLDisplayMode");OnPropertyChanged("ShowDialogSettings");   } }
		
		/// <summary>
		/// MVCDisplayType
		/// </summary>
		[WritableValue]
		[PropertyClassificationAttribute( 1, "Display Mode In Html Portal", DISPLAY_CATEGORY)]
		[EnumEditor(SelectStringEditorType.DropdownList, true)]
		public HtmlDisplayModeInMVC MvcDisplayMode { get { return mvcDisplayType; } set { this.mvcDisplayType = value;OnPropertyChanged("MvcDisplayMode");OnPropertyChanged("ShowDialogSettings"); } }

		/// <summary>
		/// Computed on every read, so it has no field. Both display-mode setters raise its name
		/// after their own, so listeners re-read it. For example, SLDisplayMode set to Dialog with
		/// MvcDisplayMode on any other value still gives true.
		/// </summary>
		[PropertyHidden]
		public bool ShowDialogSettings
		{
			get { return SLDisplayMode==HtmlDisplayModeInSL.Dialog ||
				MvcDisplayMode == HtmlDisplayModeInMVC.Dialog; }
		}

		
		/// <summary>
		/// The name of the link used to launch the modal dialog window
		/// </summary>
		[WritableValue]
		[PropertyClassificationAttribute( 1, "Link Name", DIALOG_CATEGORY)]
		public string LinkName 
		{
			// Lazily substitutes "Open" for a null or empty name and stores it. After LinkName =
			// "", the next read returns "Open" and the field is no longer empty; the getter itself
			// raises no notification.
			get
			{
				if (string.IsNullOrEmpty(linkName))
					linkName = "Open";
				
				return linkName; 
			}
			set
			{
				this.linkName = value;
				OnPropertyChanged("LinkName");
			}
		}
		
		/// <summary>
		/// The font attributes used for the link
		/// </summary>
		[WritableValue]
		[PropertyClassificationAttribute(20, "Link Font Attributes", DIALOG_CATEGORY)]
		[PropertyHiddenByValueAttribute("UseFormFont", true, true)]
		public LabelAttributes LinkFontAttributes 
		{
			// Delegates to the base GetLabelAttributes with the UseFormFont flag, passing the
			// field by reference so the helper can replace the stored instance.
			get 
			{ 
				return GetLabelAttributes(useFormFont, ref this.linkFontAttributes); 
			}
			set 
			{ 
				// A null assignment is replaced by a new default LabelAttributes, so the field
				// holds an instance after any set.
				if(value == null)
					this.linkFontAttributes = new LabelAttributes();
				else
					this.linkFontAttributes = value;
				
				OnPropertyChanged("LinkFont");
			}
		}
		
		[WritableValue]
		[PropertyClassificationAttribute( 15, "Use Form Font", "View")]
		public bool UseFormFont
		{
			get
			{
				return this.useFormFont;
			}
			set
			{
				// ChangeProperty receives both names, since LinkFontAttributes is hidden by this
				// flag and its getter reads it.
				this.ChangeProperty<bool>(ref this.useFormFont, value, new string[] { "UseFormFont", "LinkFontAttributes" });
			}
		}
		
		/// <summary>
		/// Height of the modal window
		/// </summary>
		[WritableValue]
		[PropertyClassificationAttribute( 1, "Window Height", DIALOG_CATEGORY,"Browser Window Information")]
		public int PopupHeight 
		{
			get { return popupHeight; }
			set 
			{ 
				// Same-value assignments return early and raise no notification. PopupWidth,
				// IsChrome, RelativeToBaseURL and FlowId use the same guard.
				if (popupHeight == value) return;
				popupHeight = value;
				OnPropertyChanged("PopupHeight");
			}
		}
		
		/// <summary>
		/// Width of the modal window
		/// </summary>
		[WritableValue]
		[PropertyClassificationAttribute( 2, "Window width", DIALOG_CATEGORY,"Browser Window Information")]
		public int PopupWidth 
		{ 
			get { return popupWidth; }
			set
			{
				if (popupWidth == value) return;
				popupWidth = value;
				OnPropertyChanged("PopupWidth");
			}
		}
		
		
		/// <summary>
		/// IsChrome
		/// </summary>
		[WritableValue]
		[PropertyClassificationAttribute( 3, "Is Chromeless", DIALOG_CATEGORY,"Browser Window Information")]
		public bool IsChrome 
		{ 
			get { return isChromeless; }
			set
			{
				if (isChromeless == value) return;
				isChromeless = value;
				OnPropertyChanged("IsChrome");
			}
		}
		
		/// <summary>
		/// URL
		/// </summary>
		[WritableValue]
		[PropertyHiddenByValueAttribute("Source", HtmlSourceEnum.URL, false)]
		[PropertyClassificationAttribute( 1, "URL", SOURCE_CATEGORY)]
		public string URL { get { return url; } set { this.url = value; OnPropertyChanged("URL");   } }
		
		/// <summary>
		/// UrlParameter
		/// </summary>
		[WritableValue]
		[PropertyHiddenByValueAttribute("Source", HtmlSourceEnum.URLParameter, false)]
		[PropertyClassificationAttribute( 1, "Url Parameter" , SOURCE_CATEGORY)]
		public string UrlParameter { get { return urlParameter; } set { this.urlParameter = value;base.OnPropertyChanged("UrlParameter");   } }
		
		/// <summary>
		/// SelectionBusParameter
		/// </summary>
		[WritableValue]
		[PropertyHiddenByValueAttribute("Source", HtmlSourceEnum.SelectionBus, false)]
		[PropertyClassificationAttribute( 1, "Selection Bus Parameter" , SOURCE_CATEGORY)]
		public string SelectionBusParameter { get { return selectionBusParameter; } set { this.selectionBusParameter = value;base.OnPropertyChanged("SelectionBusParameter");   } }

		/// <summary>
		/// True only when Source is URL or URLParameter, and RelativeToBaseURL's editor visibility
		/// is tied to it.
		/// </summary>
		[PropertyHidden]
		public bool ShowRelativeToBaseURL
		{
			get { return source == HtmlSourceEnum.URL || source == HtmlSourceEnum.URLParameter; }
		}
		
		/// <summary>
		/// Is Relative url relative to the base server ok.
		/// </summary>
		[WritableValue]
		[PropertyClassificationAttribute(2, "Is Relative To Base", SOURCE_CATEGORY)]
		[PropertyHiddenByValueAttribute("ShowRelativeToBaseURL", true,false)]
		public bool RelativeToBaseURL { get { return isRelativeToBaseURL; } set { if (isRelativeToBaseURL == value) return; this.isRelativeToBaseURL = value; OnPropertyChanged("RelativeToBaseURL");   } }
		
		/// <summary>
		/// Picked from registered elements of type Flow. FlowName beside it is a separate hidden
		/// value that this class does not derive from the id.
		/// </summary>
		[WritableValue]
		[PropertyHiddenByValueAttribute("Source", HtmlSourceEnum.Flow, false)]
		[PropertyClassificationAttribute( 1, "Html From Flow" , SOURCE_CATEGORY)]
		[ElementRegistrationPickerEditor(ElementType.Flow)]
		public string FlowId { get { return flowId; } set {
				if (flowId == value) return;
				this.flowId = value; OnPropertyChanged("FlowId");   
			} }

		/// <summary>
		/// The name of the flow selected.  This is hte display name.
		/// </summary>
		[PropertyHidden]
		public string FlowName { get; set; }


		/// <summary>
		/// StaticHtml
		/// </summary>
		[WritableValue]
		[PropertyHiddenByValueAttribute("Source", HtmlSourceEnum.Static, false)]
		[PropertyClassificationAttribute( 1, "Static HTML" , SOURCE_CATEGORY)]
		[RichTextInputEditorAttribute(true)]
		public string StaticHtml { get { return staticHtml; } set { this.staticHtml = value; OnPropertyChanged("StaticHtml");   } }
		
		/// <summary>
		/// Choices come from the list named CssClassList. Unlike the guarded setters above, this
		/// one notifies even when the value is unchanged.
		/// </summary>
		[WritableValue]
		[PropertyClassificationAttribute( -5, "Css Class", "View")]
		[SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
		public string CssClass
		{
			get { return cssClass; }
			set
			{
				cssClass = value;
				OnPropertyChanged("CssClass");
			}
		}
		
		#endregion
	}

}
