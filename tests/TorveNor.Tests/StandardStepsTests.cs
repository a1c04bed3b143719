using System.Collections.Generic;
using System.Globalization;
using System.IO;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.ServiceLayer.Services.ContextData;
using Xunit;

namespace TorveNor.Tests
{
	public class StandardStepsTests
	{
		/// <summary>
		/// A negative amount with another culture's currency symbol and a comma decimal separator
		/// keeps its sign and its scale.
		/// </summary>
		[Fact]
		public void AForeignCurrencyAmountKeepsItsSignAndDecimals()
		{
			CultureInfo culture = CultureInfo.CurrentCulture;
			CultureInfo.CurrentCulture = new CultureInfo("de-DE");
			try
			{
				Assert.Equal(-12.50m, FormatNumberSteps.GetValueFromCurrencyFormattedString("-12,50 $"));
			}
			finally
			{
				CultureInfo.CurrentCulture = culture;
			}
		}

		/// <summary>
		/// A property that is null on both compared objects is not listed as a difference.
		/// </summary>
		[Fact]
		public void ComparingObjectsSkipsAPropertyNullOnBoth()
		{
			StepStartData data = new StepStartData();
			data["Item 1"] = new KeyValuePair<string, object>("Total", null);
			data["Item 2"] = new KeyValuePair<string, object>("Total", null);

			ResultData result = new CompareTwoObjects().Run(data);

			Assert.Empty((DataPair[])result["Results"]);
		}

		/// <summary>
		/// A file-based builder gives its links as HTML in its HTML output.
		/// </summary>
		[Fact]
		public void AFileBasedBuilderGivesHtmlOutput()
		{
			StringBuilderData builder = StringBuilderSteps.CreateStringBuilderFileBased(Path.GetTempPath());
			StringBuilderSteps.AppendURL(builder, "https://example.com", "Example");

			Assert.Equal("<a href=\"https://example.com\">Example</a>", StringBuilderSteps.ToHTMLText(builder));
		}
	}
}
