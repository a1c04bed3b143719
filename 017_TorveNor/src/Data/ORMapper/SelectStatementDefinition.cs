/*
 * Holds the parts of a SELECT statement as separate values: field list, table source, distinct,
 * top, where, order by, group by and a for-update flag. It only stores these values and builds no
 * SQL itself.
 */
namespace TorveNor.Data.ORMapper
{
	public class SelectStatementDefinition
	{
		public SelectStatementDefinition ()
		{
		}
		/// <summary>
		/// Leaves ForUpdate false; the eight-argument overload is the one that sets it.
		/// </summary>
		public SelectStatementDefinition (string[] fields, string tableSource, string distinct, int? top, string where, string orderby, string groupby)
		{
			this.fields = fields;
			this.tableSource = tableSource;
			this.distinct = distinct;
            this.top = top;
			this.where = where;
			this.orderBy = orderby;
			this.groupBy = groupby;
		}

        public SelectStatementDefinition(string[] fields, string tableSource, string distinct, int? top, string where, string orderby, string groupby, bool forUpdate)
        {
            this.fields = fields;
            this.tableSource = tableSource;
            this.distinct = distinct;
            this.top = top;
            this.where = where;
            this.orderBy = orderby;
            this.groupBy = groupby;
            this.forUpdate = forUpdate;
        }

        /// <summary>
        /// Starts as an empty array rather than null, though the setter and the constructors can
        /// still store null.
        /// </summary>
        private string[] fields = new string[0];
		public string[] Fields
		{
			get
			{
				return this.fields;
			}
			set
			{
				this.fields = value;
			}
		}
		
		
		
		private string tableSource;
		public string TableSource
		{
			get
			{
				return this.tableSource;
			}
			set
			{
				this.tableSource = value;
			}
		}
		
		
		
		
		
		/// <summary>
		/// Distinct is kept as a string, not a flag, and is stored unchanged.
		/// </summary>
		private string distinct;
		public string Distinct
		{
			get
			{
				return this.distinct;
			}
			set
			{
				this.distinct = value;
			}
		}
		
		
		
		
		
		/// <summary>
		/// Null means no top value was given. The value is stored without range checks, so zero or
		/// negative values pass through.
		/// </summary>
		private int? top;
		public int? Top
		{
			get
			{
				return this.top;
			}
			set
			{
				this.top = value;
			}
		}
		
		
		
		
		
		private string where;
		public string Where
		{
			get
			{
				return this.where;
			}
			set
			{
				this.where = value;
			}
		}
		
		
		
		
		
		private string orderBy;
		public string OrderBy
		{
			get
			{
				return this.orderBy;
			}
			set
			{
				this.orderBy = value;
			}
		}
		
		
		
		
		private string groupBy;
		public string GroupBy
		{
			get
			{
				return this.groupBy;
			}
			set
			{
				this.groupBy = value;
			}
		}

        /// <summary>
        /// Stays false unless the eight-argument constructor or the setter assigns it.
        /// </summary>
        private bool forUpdate;
        public bool ForUpdate
        {
            get
            {
                return this.forUpdate;
            }
            set
            {
                this.forUpdate = value;
            }
        }
    }
}
