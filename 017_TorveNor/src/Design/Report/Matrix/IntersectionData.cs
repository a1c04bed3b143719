/*
 * Holds one cell of a report matrix: the row and column dimensions that meet there, the data rows
 * in both, and the cell's value. The value is either given at construction or set by ComputeValue,
 * which picks the row's or column's calculator and passes it the rows, that dimension, the other
 * dimension and the Output. The rows themselves are not serialized; their count is.
 */
using TorveNor.Design.Report.Matrix.Dimensions;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Data;
using System.Runtime.Serialization;

namespace TorveNor.Design.Report.Matrix
{
    [DataContract]
    public class IntersectionData
    {
        DataRow[] rows;
        DataDimension rowDimension;
        DataDimension columnDimension;
        decimal? computedValue;
        long dataRowCount;
        IntersectionDisplayData[] displayData;

        public IntersectionData(DataDimension row, DataDimension column, DataRow[] rows)
        {
            this.rowDimension = row;
            this.columnDimension = column;
            this.rows = rows;
            // The count is taken from the rows at construction, so null rows throw a
            // NullReferenceException here.
            this.dataRowCount = rows.Length;
        }

        public IntersectionData(DataDimension row, DataDimension column, decimal? computedValue, DataRow[] rows)
            : this(row, column, rows)
        {
            // A value given here lasts only until ComputeValue runs and overwrites it.
            this.computedValue = computedValue;
        }

        /// <summary>
        /// Not a DataMember, so only DataRowCount carries the row information through
        /// serialization.
        /// </summary>
        public DataRow[] Rows
        {
            get
            {
                return this.rows;
            }
        }


        internal void ComputeValue(Output output)
        {
            ICalculator computeType = null;
            DataDimension rowsOrColumns;
            DataDimension opposingDimension;
            // && binds tighter than ||. The column calculator wins when it exists, is not a
            // SummaryCalculator, and the row is not a Summary (unless the column is one too). It
            // also wins when the row is a Summary with no calculator or a SummaryCalculator. For
            // example, a Summary row with a SummaryCalculator against a plain column with a
            // percent-change calculator picks the column.
            if (Column.Calculator != null && !(Column.Calculator is SummaryCalculator) &&
                (!(Row.DimensionType == DataDimensionType.Summary) || Column.DimensionType == DataDimensionType.Summary)
                || Row.DimensionType == DataDimensionType.Summary && (Row.Calculator == null || Row.Calculator is SummaryCalculator)
                )
            {
                computeType = Column.Calculator;
                rowsOrColumns = Column;
                opposingDimension = Row;
            }
            else
            {
                computeType = Row.Calculator;
                rowsOrColumns = Row;
                opposingDimension = Column;
            }

            // With no calculator chosen, the value is the cell's row count, so 7 rows give 7.
            if (computeType == null)
            {
                this.computedValue = Rows.Length;
                return;
            }

            // The chosen dimension goes in as the calculator's own and the other as opposing,
            // which sets what change calculators compare against.
            this.computedValue = computeType.Calculate(Rows, rowsOrColumns, opposingDimension, output);
        }

        public IntersectionData()
        {
        }

        [DataMember]
        public DataDimension Row
        {
            get
            {
                return this.rowDimension;
            }
            set
            {
                this.rowDimension = value;
            }
        }
        [DataMember]
        public DataDimension Column
        {
            get
            {
                return this.columnDimension;
            }
            set
            {
                this.columnDimension = value;
            }
        }


        [DataMember]
        public decimal? ComputedValue
        {
            get
            {
                return this.computedValue;
            }
            set
            {
                this.computedValue = value;
            }
        }

        [DataMember]
        public long DataRowCount
        {
            get
            {
                return this.dataRowCount;
            }
            set
            {
                this.dataRowCount = value;
            }
        }
        [DataMember]
        public IntersectionDisplayData[] DisplayData
        {
            get
            {
                return this.displayData;
            }
            set
            {
                this.displayData = value;
            }
        }
    }
}
