/*
 * Inline field that rewrites a text column with StringUtils.SplitCamelCaseString and returns
 * non-text values unchanged.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Data;
using System.Runtime.Serialization;
namespace TorveNor.Design.Report.InlineFields
{
    [DataContract]
	public class SplitCamelCaseInlineField: AbstractTextInlineField
	{
        #region Constructors

        public SplitCamelCaseInlineField()
        {
            Name = "Reformat Text";
        }

        #endregion

        #region Functions

        /// <summary>
        /// With no column chosen the result is null; DBNull and any other non-string value are
        /// returned as they are.
        /// </summary>
        public override object Calc(DataRow row)
        {
            if (string.IsNullOrEmpty(column))
                return null;

            object data = row[column];
            if (data != null && typeof(string).IsAssignableFrom(data.GetType()))
            {
                return TorveNor.StringUtils.SplitCamelCaseString((string) row[column], false);
            }
            return data;
        }
        #endregion
    }
}
