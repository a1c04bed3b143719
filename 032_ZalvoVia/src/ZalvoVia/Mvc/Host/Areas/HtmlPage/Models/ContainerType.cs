/*
 * Thirteen layout container kinds, from Canvas to Responsive; Canvas is the default value.
 */
namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
	public enum ContainerType
	{
		Canvas,
		Grid,
		HorizontalStack,
		VerticalStack,
		VerticalSplitPanel,
		HorizontalSplitPanel,
		CurvePanel,
		WizardPanel,
		BackroundContainer,
		HeaderContainer,
		Tab,
		ScrollPanel,
		Responsive
	}
}
