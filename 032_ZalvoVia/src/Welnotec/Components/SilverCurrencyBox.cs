/*
 * Defines a numeric box for money amounts. Its output type is fixed to decimal, and it adds two
 * settings: a currency symbol and the number's alignment. Each setter stores the value and reports
 * the change by its property name.
 */
using System;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using NorbeTix.UI.Core;
using NorbeTix.UI.Utilities;


namespace Welnotec.Components
{
	public class SilverCurrencyBox : SilverNumberBox
	{
		
		[PropertyHidden]
		public override NumericBoxOutputType OutputType
		{
			// The property has only a getter, so decimal output cannot be changed for this box.
			get { return NumericBoxOutputType.OutputAsDecimal; }
		}

		/// <summary>
		/// Defaults to "$" until a value is set.
		/// </summary>
		private string currencySymbol = "$";

		/// <summary>
		/// The symbol that will appear next to this currency box
		/// </summary>
		[WritableValue]
		[TorveNor.Design.Properties.PropertyClassification(80, "Currency Symbol", "Setup Data") ]
		[ClientOption]
		public string CurrencySymbol
		{
			get
			{
				return currencySymbol;
			}
			set 
			{ 
				currencySymbol = value;
				this.OnPropertyChanged("CurrencySymbol");
			}
		}

		/// <summary>
		/// Numbers align right unless another alignment is set.
		/// </summary>
		private LabelAlignment numberAlignment = LabelAlignment.Right;

		[WritableValue]
		[TorveNor.Design.Properties.PropertyClassification(1, "Number Alignment", "View")]
		[ClientOption]
		public LabelAlignment NumberAlignment
		{
			get
			{
				return numberAlignment;
			}
			set
			{
				numberAlignment = value;
				this.OnPropertyChanged("NumberAlignment");
			}
		}

		
	}
}
