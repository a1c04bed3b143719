/*
 * Implements IMeasureCell with a Measure that does nothing and a DesiredSize that is only stored.
 * SetCellData copies the cell's Caption into textBlock only when textBlock is already non-null.
 */
using System;
using TorveNor.Design.Report;
using TorveNor;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Drawing;

namespace ZalvoVia.Mvc.Host.Areas.HtmlPage.Models
{
	public class CellView : IMeasureCell
	{
		String textBlock;
		void IMeasureCell.Measure(Size availableSize)
		{
		}

		Size IMeasureCell.DesiredSize
		{
			get;
			set;
		}

		public void SetCellData(CellInfo cellInfo)
		{
			if (this.textBlock == null)
				return;
			this.textBlock = cellInfo.Caption;
		}
	}

	class HeaderUIElement
	{
		public Size DesiredSize
		{
			get;
			set;
		}
	}
}
