/*
 * Supplies merge text for a field by reading the value at DataPath from the merge data and taking
 * its text element; its display name is the data path itself.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Text
{
    public class TextMergeInputDataFieldExtension : AbstractTextMergeFieldExtension
    {
        [WritableValue]
        private string dataPath;

        /// <summary>
        /// Returns null when the path is not found; when it is found, the result is whatever
        /// TryToGetTextElement writes to mergeText.
        /// </summary>
        public override string GetMergeText(ServiceLayer.Services.ContextData.DataPair[] data)
        {
            if (Utilities.Data.MergeDataUtility.TryToGetDataByPath(TextMerge, data, DataPath, out var foundValue, true))
            {
                string mergeText = null;
                Utilities.Data.MergeDataUtility.TryToGetTextElement(foundValue, out mergeText);

                return mergeText;
            }
            return null;
        }

        [Properties.PropertyHidden]
        public string DataPath
        {
            get
            {
                return this.dataPath;
            }
            set
            {
                this.dataPath = value;
            }
        }

        public override string Name
        {
            get { return this.DataPath; }
        }
    }
}
