/*
 * Configures a progress component: a numeric range, the form data item that supplies its value,
 * and a CSS class, each with designer attributes. Min and Max start at 0 and 99 and are set
 * through ChangeProperty. CssClass assigns its field and then raises its notification itself.
 */
using System;
using System.Xml.Serialization;
using NorbeTix.UI.Utilities;

using TorveNor.Design.Form;
using TorveNor.Design.Form.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Form.Validation;
using TorveNor.Utilities.validation.Rules;
using TorveNor.Design.ConfigurationStorage.Attributes;

using NorbeTix.UI.Utilities;
using Welnotec.Components.Server;


namespace Welnotec.Components
{
	public sealed class SilverProgress : ContentBase<object> {

		private double minimum = 0;
		private double maximum = 99;

		[ClientOption]
		[PropertyClassification ( 1, "Min", "Progress Data" )]
		[WritableValue]
		public double Min {
			get { return this.minimum; }
			set {
				// Min and Max are stored as given. Nothing in these setters keeps Min below Max.
				this.ChangeProperty<double> ( ref this.minimum, value, "Min" );
			}
		}

		[ClientOption]
		[PropertyClassification ( 2, "Max", "Progress Data" )]
		[WritableValue]
		public double Max {
			get {
				return maximum;
			}
			set {
				ChangeProperty<double>( ref maximum, value, "Max" );
			}
		}

		private string dataName;


		[ClientOption]
		[FormDataPickerEditor]
		[PropertyClassification(1, "Data Name", "Progress Data")]
		[WritableValue]
		[EmptyStringRule]
		public override String DataName 
		{
			get{ return dataName; }
			set{ ChangeProperty<String>(ref dataName, value, "DataName"); }
		}

		/// <summary>
		/// Always returns false and has no setter, so key triggers cannot be turned on for this
		/// component.
		/// </summary>
		[PropertyHidden]
		public override bool ShowKeyTriggers {
			get { return false; }
		}

		private string cssClass;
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
