/*
 * Inline field that cuts a text column down to CharacterLimit characters.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Data;
using System.Runtime.Serialization;
using TorveNor.Design.Properties;
namespace TorveNor.Design.Report.InlineFields
{
    [DataContract]
	public class TruncateTextInlineField: AbstractTextInlineField
	{
        #region Fields

        [WritableValue]
        int characterLimit;

        #endregion

        #region Element Properties

        [DataMember]
        [PropertyClassification(1, "Limit", new string[] { " Data" })]
        public int CharacterLimit
        {
            get { return characterLimit; }
            set { characterLimit = value; }
        }

        #endregion

        #region Functions

        /// <summary>
        /// Strings longer than the limit are cut; for example, limit 5 turns Reporting into Repor.
        /// Shorter strings, DBNull and non-text values come back unchanged, and with no column
        /// chosen the result is null.
        /// </summary>
        public override object Calc(DataRow row)
        {
            object data = column != null ? row[column] : null;
            if(data != null && typeof(string).IsAssignableFrom(data.GetType()))
            {
                string columnData = (string)row[column];
                if (columnData.Length > characterLimit)
                {
                    return columnData.Substring(0, characterLimit);
                }
                return columnData;
            }
            return data;
        }
        #endregion
    }
}
