using System;
using System.Linq;

namespace TorveNor.Design.Report
{
    /// <summary>
    /// Represents the class/namespace of the data source to determine which category it is placed in within the FDH report.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class DataSourceCategoryAttribute : Attribute
    {
        /// <summary>
        /// Represents the name of the category if the data source has not been assigned to one.
        /// </summary>
        public const string UserDefinedCategoryName = "User Defined Types";

        private string[] dataSourceCategories;

        /// <summary>
        /// Gets or sets the name of the category that the data source will be placed under in the FDH report.
        /// </summary>
        /// <value>
        /// The data source category.
        /// </value>
        public string[] DataSourceCategories
        {
            get { return dataSourceCategories; }
            set { dataSourceCategories = value; }
        }

        /// <summary>
        /// Represents the category of the data source to determine which category it is placed in within the FDH report.
        /// </summary>
        /// <param name="dataSourceCategories"></param>
        public DataSourceCategoryAttribute(params string[] dataSourceCategories)
        {
            this.dataSourceCategories = dataSourceCategories;
        }

        /// <summary>
        /// Gets the categories and sub categories of the data source.
        /// </summary>
        /// <returns>
        /// The categories and sub categories of the data source.
        /// </returns>
        public string[] GetDataSourceCategory()
        {
            // The user-defined category always comes first, followed by any declared categories.
            if (this.DataSourceCategories == null)
                return new[] { UserDefinedCategoryName };

            return new[] { UserDefinedCategoryName }.Concat(this.DataSourceCategories).ToArray();
        }
    }
}
