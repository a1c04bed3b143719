/*
 * Configures a rich text display that holds either an input data name or a fixed XmlText, with
 * StaticInput deciding which one the designer shows. Turning StaticInput off clears XmlText
 * through its property, so both notifications fire. StaticInput is virtual, and SilverRichLabel
 * overrides it.
 */
using System;
using TorveNor.Utilities;
using System.Xml.Serialization;

using TorveNor.Design.Form;
using TorveNor.Design.Form.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;

namespace Welnotec.Components
{
	public class SilverRichTextDisplay : ContentBase<object>
	{
		private string dataName;
		private bool staticInput;
		private string xmlText;
		private bool showScrollbars = true;
		
		string cssClass;

		[ClientOption]
		[WritableValue]
		[PropertyClassification(20, "Input Data Name", "Data")]
		[PropertyHiddenByValue("StaticInput", true, true)]
		[FormDataPickerEditor]
		public override String DataName
		{
			get 
			{
				// Null becomes an empty string on both read and write, so callers never get null
				// here.
				return dataName ?? string.Empty;
			}
			set 
			{
				dataName = value ?? string.Empty;
				OnPropertyChanged("DataName");
			}
		}
		
		[WritableValue]
		[PropertyClassification(20, "Rich Text", "Data")]
		[RichTextInputEditor(true)]
		[PropertyHiddenByValue("StaticInput", true, false)]
		public string XmlText
		{
			get
			{
				return xmlText;
			}
			set
			{
				xmlText = value;
				OnPropertyChanged("XmlText");
			}
		}
		
		[WritableValue]
		[PropertyClassification(10, "Static Input", "Data")]
		public virtual bool StaticInput
		{
			get 
			{
				return staticInput;
			}
			set 
			{
				staticInput = value;
				// Clearing happens before the StaticInput notification, so listeners already see
				// XmlText as null.
				if (!staticInput)
					XmlText = null;
				OnPropertyChanged("StaticInput");
			}
		}


		[WritableValue]
		[PropertyClassification(10, "Show Scrollbars", "Behavior")]
		public bool ShowScrollbars
		{
			get
			{
				return showScrollbars;
			}
			set
			{
				this.ChangeProperty<bool> ( ref this.showScrollbars, value, "ShowScrollbars" );
			}
		}

		[WritableValue]
		[SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
		[PropertyClassification(-5, "Css Class", "View")]
		public string CssClass
		{
			get { return cssClass; }
			set
			{
				cssClass = value;
				OnPropertyChanged("CssClass");
			}
		}
	}
}
