/*
 * A form component that takes one string data item, named by DataName, and offers one outcome per
 * configured button plus Done. InputData declares that string input only once DataName has text.
 * GetDataNames returns DataName as it is, even when it is empty, and IsDataNameRequired is always
 * true. ConsumeData accepts the dictionary and does nothing with it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Flow.Mapping;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping.InputImplementations;
using TorveNor.Utilities.validation.Rules;
using TorveNor.ServiceLayer;
using TorveNor.Design.Properties;

namespace Welnotec.Designers.Flows.Executioner {
	[TorveNor.Design.ConfigurationStorage.Attributes.Writable]
	[TorveNor.ValidationRules]
	class SilverFlowRunContainer : SilverFormComponentBase, ISilverFormOutcomePathProvider, ISilverFormDataConsumer, IDataConsumer, ISilverFormDataName {
		
		public void ConsumeData( IDictionary<string, object> data)
		{

		}	

		public DataDescription[] InputData {
			get {
				var inputs = new List<DataDescription>( );
				
				// A blank name produces no input, so InputData is then an empty array.
				if( !string.IsNullOrWhiteSpace( this.DataName)) {
					inputs.Add( new DataDescription( new QuameVex( typeof(string)), this.DataName));
				}

				return inputs.ToArray( );
			}
		}
		
		[WritableValue]
		[EmptyStringRule]
		[PropertyClassification( 10, "Assignment ID Data Name", new string[]{ "Data" })]
		public string DataName {
			get { return dataName; }
			set { this.ChangeProperty(ref this.dataName, value, "DataName" ); }

		}
		private string dataName;

		[PropertyHidden]
		public bool OverrideRequiredMessage { get; set; }
		
		[PropertyHidden]
		public string RequiredMessage { get; set; }

		/// <summary>
		/// These are the default buttons. Each name becomes an outcome through
		/// PossibleOutcomeNames.
		/// </summary>
		private string[] buttons = new string[] { "Skip", "Close" };
		[WritableValue]
		[PropertyClassification( 20, "Buttons", new string[] { "Data" })]
		public string[] Buttons {
			get { return buttons; }
			set { this.ChangeProperty(ref this.buttons, value, "Buttons" ); }
		}
		public string[] PossibleOutcomeNames
		{
			// With the default buttons this yields Skip, Close, Done. A null Buttons array yields
			// just Done. Done is appended even if a button already has that name.
			get { return (this.buttons ?? new String[0]).Concat( new String[] { "Done"} ).ToArray( ); }
		}

		private string cssClass;

		[WritableValue]
		[PropertyClassification(-5, "Css Class", new string[] { "View" })]
		[SelectStringEditor("CssClassList", SelectStringEditorType.DropdownList, true)]
		public string CssClass {
			get { return cssClass; }
			set {
				cssClass = value;
				OnPropertyChanged("CssClass");
			}
		}

		public bool IsDataNameRequired {
			get { return true; }
		}

		public virtual string[] GetDataNames() {
			return new String[] {DataName};
		}
	}
}
