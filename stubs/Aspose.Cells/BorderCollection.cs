// Stand-in for Aspose.Cells (not served): the four borders of a cell style.
using System.Collections.Generic;

namespace Aspose.Cells
{
	public class BorderCollection
	{
		private readonly Dictionary<BorderType, Border> borders = new Dictionary<BorderType, Border>();

		public Border this[BorderType borderType]
		{
			get
			{
				Border border;
				if (!borders.TryGetValue(borderType, out border))
				{
					border = new Border();
					borders[borderType] = border;
				}
				return border;
			}
		}
	}
}
