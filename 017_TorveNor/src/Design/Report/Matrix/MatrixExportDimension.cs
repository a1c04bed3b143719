using System.Collections.Generic;
using System.Linq;

namespace TorveNor.Design.Report.Matrix
{
    /// <summary>
    /// A matrix header dimension laid out for export: its children, how many header levels it
    /// spans (a dimension without children spans one) and how many bottom cells it covers (at
    /// least one).
    /// </summary>
    public class MatrixExportDimension
    {
        public MatrixExportDimension(DataDimension source)
        {
            this.Source = source;
            this.Children = (source.Children ?? new List<DataDimension>())
                .Select(child => new MatrixExportDimension(child))
                .ToArray();
            this.Level = this.Children.Length == 0 ? 1 : this.Children.Max(child => child.Level) + 1;
            this.ChildrenCountAtLeastOne = this.Children.Length == 0 ? 1 : this.Children.Sum(child => child.ChildrenCountAtLeastOne);
        }

        public DataDimension Source { get; private set; }

        public MatrixExportDimension[] Children { get; private set; }

        public int Level { get; private set; }

        public int ChildrenCountAtLeastOne { get; private set; }

        /// <summary>
        /// The dimensions at the bottom of this one, depth first; one without children returns
        /// itself.
        /// </summary>
        public IEnumerable<MatrixExportDimension> GetBottomChildren()
        {
            if (this.Children.Length == 0)
            {
                return new[] { this };
            }
            return this.Children.SelectMany(child => child.GetBottomChildren());
        }
    }
}
