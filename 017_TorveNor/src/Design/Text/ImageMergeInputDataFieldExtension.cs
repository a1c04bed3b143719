/*
 * Image field extension bound to a single input data path, and its Name is that path. GetImage
 * resolves the path through MergeDataUtility against the owning TextMerge. It returns the FileData
 * contents or the raw bytes it finds there.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Text
{
    public class ImageMergeInputDataFieldExtension : AbstractImageMergeFieldExtension
    {
        [WritableValue]
        private string dataPath;
        [PropertyHidden]
        public string DataPath
        {
            get { return dataPath; }
            set { dataPath = value; }
        }

        public override byte[] GetImage(DataPair[] data)
        {
            byte[] content = null;
            object value;

            if (MergeDataUtility.TryToGetDataByPath(TextMerge, data, DataPath, out value, true))
            {
                var fileData = value as FileData;
                if (fileData != null)
                {
                    content = fileData.Contents;
                }
                else
                {
                    // Any other value type gives null here, as does a path that cannot be
                    // resolved, rather than raising an error.
                    content = value as byte[];
                }
            }

            return content;
        }

        public override string Name
        {
            // Name mirrors DataPath, so it is null until the path is set.
            get { return DataPath; }
        }
    }
}
