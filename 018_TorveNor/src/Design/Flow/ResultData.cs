using System.Collections.Generic;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.Design.Flow
{
    using TorveNor.Utilities;
    using TorveNor.Design.ConfigurationStorage;
    using TorveNor.Design.Flow.Mapping;
    using System.Collections.Generic;
    using System.Collections;

    /// <summary>
    /// Represents a result with arbitrary data that the flow will store
    /// </summary>
    [Writable]
    public class ResultData : FlowStateData
    {
        /// <summary>
        /// The result path of this result
        /// </summary>
        [WritableValue]
        private string resultPath;

        /// <summary>
        /// Creates a new instance of the ResultData class
        /// </summary>
        public ResultData()
            : base()
        {
        }

        /// <summary>
        /// Creates a new instance of the ResultData class with the specified result path name
        /// </summary>
        /// <param name="resultPathName">The desired result path name for this result</param>
        public ResultData(string resultPathName)
            : base()
        {
            // Leaving the path unset through the parameterless constructor keeps it null until the
            // stored value is read back in.
            this.resultPath = resultPathName;
        }

        /// <summary>
        /// Creates a new instance of the ResultData class with a specified result path, and a
        /// dictionary of values
        /// </summary>
        /// <param name="resultPath">The desired result path for this result</param>
        /// <param name="values">The values to initialize this object with</param>
        public ResultData(string resultPath, IDictionary<string, object> values)
            : base(values)
        {
            this.resultPath = resultPath;
        }

        /// <summary>
        /// Creates a new instance of the ResultData class with a specified result path, and some
        /// data pairs for initial values
        /// </summary>
        /// <param name="resultPath">The desired result path for this result</param>
        /// <param name="values">Data pairs that this object should initialize itself with</param>
        public ResultData(string resultPath, DataPair[] values)
            : base(values)
        {
            this.resultPath = resultPath;
        }

        /// <summary>
        /// Creates a new instance of the ResultData class with a specified result path, and some
        /// KeyValuePairs for initial values.
        /// </summary>
        /// <param name="resultPath">The desired result path for this result</param>
        /// <param name="values">KeyValuePairs to initialize this object with</param>
        public ResultData(string resultPath, params KeyValuePair<string, object>[] values)
            : base(values)
        {
            this.resultPath = resultPath;
        }

        /// <summary>
        /// Gets the result path that this result is at
        /// </summary>
        public string ResultPath
        {
            // Read only here. The path can change only through the constructors or by loading the
            // stored field.
            get
            {
                return this.resultPath;
            }
        }
    }
}
