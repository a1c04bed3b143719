/*
 * Supplies the intersection table template and its summary counterpart.
 */
using TorveNor.Design.Report.Matrix.IntersectionTemplate;

namespace NorbeTix.UI.Controls.Matrix
{
	public interface ITableTemplateProvider
	{
		TableTemplate Template { get; }
		TableTemplate SummaryTemplate { get; }
	}
}
