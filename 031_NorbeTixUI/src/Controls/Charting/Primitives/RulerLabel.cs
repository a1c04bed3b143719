using System.Windows;
using System.Windows.Controls;
using TorveNor.Design.Report;
using NorbeTix.UI.Themes;

namespace NorbeTix.UI.Controls.Charting.Primitives
{
	/// <summary>
	/// Represents linear ruler label section
	/// </summary>
	public class RulerLabel : Control
	{
		/// <summary>
		/// Identifies the FormattedValue dependency property.
		/// </summary>
		public static DependencyProperty FormattedValueProperty = DependencyProperty.Register("FormattedValue",
		                                                                                      typeof (string),
		                                                                                      typeof (RulerLabel),
		                                                                                      new PropertyMetadata(
		                                                                                      	string.Empty));

		private double value;

		private BulletLabelFormat rulerFormat;

		/// <summary>
		/// Initializes a new instance of the <see cref="RulerLabel"/> class.
		/// </summary>
		public RulerLabel()
		{
			// The label is filled right away so FormattedValue shows "0" before any value or
			// format is set.
			ThemeManager.SetStyleKey(this, "ChartPrimitives.RulerLabel");
			UpdateLabel();
		}

		/// <summary>
		/// Gets or sets ruler label format
		/// </summary>
		public BulletLabelFormat RulerFormat
		{
			get { return rulerFormat; }
			set
			{
				if (rulerFormat == value)
					return;

				rulerFormat = value;
				UpdateLabel();
			}
		}

		/// <summary>
		/// Gets or sets value of the label
		/// </summary>
		public double Value
		{
			get { return value; }
			set
			{
				if (value == this.value)
					return;

				this.value = value;
				UpdateLabel();
			}
		}


		/// <summary>
		/// Gets or sets formatted label text
		/// </summary>
		public string FormattedValue
		{
			get { return (string) GetValue(FormattedValueProperty); }
			set { SetValue(FormattedValueProperty, value); }
		}

		/// <summary>
		/// Updates formatted value
		/// </summary>
		private void UpdateLabel()
		{
			// Percentage only appends a sign to the raw number, so 25 shows as "25%". It does not
			// scale, so the value must already be on a 0 to 100 scale. Other formats fall through
			// to the plain text.
			switch (RulerFormat)
			{
				case BulletLabelFormat.Number:
					break;
				case BulletLabelFormat.Percent:
					FormattedValue = Value + "%";
					return;
			}

			// ToString uses the current culture, so the decimal separator follows the user's
			// locale, unlike the ring sector text.
			FormattedValue = Value.ToString();
		}
	}
}
