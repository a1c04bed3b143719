/*
 * Before an intercepted method runs, converts a DataPair argument's value in place to a chosen
 * type, so the method body can cast it directly. A DataPair[] parameter is preferred over a single
 * DataPair, optionally matched by parameter name; in an array only the first pair with the given
 * value name is converted. AfterInvoke does nothing.
 */
using TorveNor.AOP;
using TorveNor.Utilities;
using System;
using System.Linq;
using TypeExtensions = TorveNor.Utilities.TypeExtensions;

namespace TorveNor.ServiceLayer.Services.ContextData
{
    /// <summary>
    /// AOP Attribute that converts a DataPair or DataPair[] to a given type.
    /// </summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = true)]
    public class DataPairTypeAttribute : AspectMethodAttribute
    {
        string dataPairParmName;
        string dataPairValueName;
        Type convertToType;
        /// <summary>
        /// Suits a single DataPair parameter only; on a DataPair[] the missing value name makes
        /// BeforeInvoke throw.
        /// </summary>
        public DataPairTypeAttribute(Type convertToType)
        {
            this.convertToType = convertToType;
        }
        public DataPairTypeAttribute(string dataPairValueName, Type convertToType)
        {
            this.dataPairValueName = dataPairValueName;
            this.convertToType = convertToType;
        }
        public DataPairTypeAttribute(string dataPairParmName, string dataPairValueName, Type convertToType)
        {
            this.dataPairParmName = dataPairParmName;
            this.dataPairValueName = dataPairValueName;
            this.convertToType = convertToType;
        }

        public override BeforeMethodInstructions BeforeInvoke(BeforeInvokeData beforeInvokeData)
        {
            AspectParameter target = dataPairParmName == null
                ? beforeInvokeData.Parms.FirstOrDefault(p => p.ParamType == typeof(DataPair[]))
                : beforeInvokeData.Parms.FirstOrDefault(p => p.Name == dataPairParmName && p.ParamType == typeof(DataPair[]));
            if (target == null)
            {
                target = dataPairParmName == null
                ? beforeInvokeData.Parms.FirstOrDefault(p => p.ParamType == typeof(DataPair))
                : beforeInvokeData.Parms.FirstOrDefault(p => p.Name == dataPairParmName && p.ParamType == typeof(DataPair));
            }
            if (target == null)
                throw new LoggedException("could not find datapair parameter" + (dataPairParmName == null ? "" : " named " + dataPairParmName));
            // A value name makes no sense for one pair, so it is rejected rather than ignored.
            if (target.ParamType == typeof(DataPair))
            {
                if (dataPairValueName != null)
                    throw new LoggedException("datapair value name is only used for Datapair[], this is a DataPair");
                if (target.Value != null)
                    ((DataPair)target.Value).OutputValue = TypeUtilities.ChangeType(((DataPair)target.Value).OutputValue, convertToType);
            }
            else
            {
                if (dataPairValueName == null)
                    throw new LoggedException("datapair value name is not supplied");
                // A null array or no pair with that name leaves the call untouched, so the method
                // must cope with an unconverted or absent value. Example: [DataPairType("args",
                // "count", typeof(int))] converts the pair named count in the parameter args.
                if (target.Value != null)
                {
                    DataPair pair = ((DataPair[])target.Value).FirstOrDefault(dp => dp.Name == dataPairValueName);
                    if (pair != null)
                        pair.OutputValue = TypeUtilities.ChangeType(pair.OutputValue, convertToType);
                }
            }
            // Returning null instructions lets the method run; AllowMultiple lets several
            // attributes each convert a different pair.
            return null; //allow the function to continue
        }

        public override void AfterInvoke(AfterInvokeData afterInvokeData)
        {
            // Do nothing
        }
    }
}
