/*
 * Holds the grid's rows as untyped objects in a list that starts empty.
 */
using System.Collections.Generic;

namespace Welnotec.Components
{
    public class SilverDynamicDataGridControl
    {
        public List<object> gridDataSource = new List<object>();
    }
}
