/*
 * Extends FlowStateData with a result path. The constructors that take values hand them to the
 * matching base constructor and also set the path, so the path and its values are supplied
 * together.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using System.Collections.Generic;

namespace TorveNor.Design.Flow
{
    [Writable]
    public class ResultData : FlowStateData
    {

        [WritableValue]
        private string resultPath = null;

        public ResultData()
        {
        }

        /// <summary>
        /// With no explicit base call, the base parameterless constructor runs, so only the path is
        /// set here.
        /// </summary>
        public ResultData(string resultPathName)
        {
            this.resultPath = resultPathName;
        }

        public ResultData(string resultPath, System.Collections.Generic.IDictionary<string, object> values)
            : base(values)
        {
            this.resultPath = resultPath;
        }

        public ResultData(string resultPath, DataPair[] values)
            : base(values)
        {
            this.resultPath = resultPath;
        }

        public ResultData(string resultPath, params KeyValuePair<string, object>[] values)
            : base(values)
        {
            this.resultPath = resultPath;
        }

        /// <summary>
        /// There is no setter, so the path is fixed once a constructor has set it.
        /// </summary>
        public string ResultPath
        {
            get
            {
                return resultPath;
            }
        }

    }

}
