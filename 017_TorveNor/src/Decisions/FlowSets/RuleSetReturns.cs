/*
 * Records how one rule or flow ran in a rule set run: its name, timing, exception state, path,
 * nullable boolean result and a typed return value. The generic base holds the value as T and also
 * exposes it untyped through Value. Closed subclasses fix T to common primitive types. These
 * entities refuse a direct ORM save. Instead, ToStorableData copies their data members by name
 * into a RuleSetResultDetails tagged with the run id.
 */
using System;
using System.Linq;
using System.Xml.Serialization;
using System.Runtime.Serialization;
using TorveNor;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Flow;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Utilities.Data;

namespace Decisions.FlowSets
{
    /// <summary>
    /// Data sent from an RuleSet Flow to be saved into a history log
    /// </summary>
    [Writable()]
    [DataContract]
    public abstract class AbstractFlowSetReturn : BaseORMEntity
    {
        [ORMField("rule_id")]
        [WritableValue]
        private string _id;

        [DataMember]
        public string Id
        {
            get { return _id; }
            set { _id = value; }
        }

        [ORMField("rule_name")]
        [WritableValue]
        private string _name;

        [DataMember]
        public string Name
        {
            get { return _name; }
            set { _name = value; }
        }

        [ORMField()]
        [WritableValue]
        private TimeSpan executionTime;
        [DataMember]
        public TimeSpan ExecutionTime
        {
            get { return executionTime; }
            set { executionTime = value; }
        }

        [ORMField()]
        [WritableValue]
        private bool endedInException;
        [DataMember]
        public bool EndedInException
        {
            get { return endedInException; }
            set { endedInException = value; }
        }

        [ORMField()]
        [WritableValue]
        private string exceptionDetails;
        [DataMember]
        public String ExceptionDetails
        {
            get { return exceptionDetails; }
            set { exceptionDetails = value; }
        }
        [ORMField()]
        [WritableValue]
        private string executionDetails;
        [DataMember]
        public String ExecutionDetails
        {
            get { return executionDetails; }
            set { executionDetails = value; }
        }
        /// <summary>
        /// The array is kept in a single column through an XML-serialized field converter.
        /// </summary>
        [ORMField(typeof(ORMXmlSerializedFieldConverter))]
        [WritableValue]
        private string[] attributes;
        [DataMember]
        public string[] Attributes
        {
            get { return attributes; }
            set { attributes = value; }
        }
        [ORMField()]
        [WritableValue]
        private string resultPath;
        [DataMember]
        public string ResultPath
        {
            get { return resultPath; }
            set { resultPath = value; }
        }
        /// <summary>
        /// Null means the run gave no explicit result, and ToStorableData then derives one from
        /// Intercept.
        /// </summary>
        [ORMField()]
        [WritableValue]
        private bool? ruleResult;
        [DataMember]
        public bool? RuleResult
        {
            get { return ruleResult; }
            set { ruleResult = value; }
        }
        [ORMField()]
        [WritableValue]
        private bool notRun;
        [DataMember]
        public bool NotRun
        {
            get { return notRun; }
            set { notRun = value; }
        }
        [ORMField()]
        [WritableValue]
        private string path;
        [DataMember]
        public string Path
        {
            get { return path; }
            set { path = value; }
        }
        [ORMField()]
        [WritableValue]
        RulesSetRuleType ruleType;

        [DataMember]
        public RulesSetRuleType RuleType
        {
            get { return ruleType; }
            set { ruleType = value; }
        }
        /// <summary>
        /// Unlike the fields above, this has no DataMember property, and ToStorableData reads it
        /// directly to fill a missing RuleResult.
        /// </summary>
        [ORMField()]
        [WritableValue]
        private bool intercept;

        public abstract Type GetReturnType();
        public abstract Object Value { get; set; }

        /// <summary>
        /// Any direct ORM save of these objects fails here. Subclasses that need the base save
        /// logic call BaseBeforeSave instead.
        /// </summary>
        public override void BeforeSave()
        {
            throw new Exception("These objects are not storable besides as rule set returns");
        }
        /// <summary>
        /// Reaches BaseORMEntity.BeforeSave without going through the throwing override above.
        /// </summary>
        protected void BaseBeforeSave()
        {
            base.BeforeSave();
        }

        public bool Intercept { get { return intercept; } set { intercept = value; } }

        /// <summary>
        /// Return as a storable object so we have the dependent data class when saving into the generic persistence
        /// </summary>
        public RuleSetResultDetails ToStorableData(string runId)
        {
            RuleSetResultDetails ruleData = new RuleSetResultDetails();
            ruleData.RuleSetRunId = runId;

            // copy to the ruleData object
            foreach (var prop in DataUtilities.GetDataMemberAccessorsForClass(ruleData.GetType()))
            {
                // Each member is copied inside its own try, and any exception is swallowed. A
                // failing member leaves only that target member unset, and the others are still
                // copied.
                try
                {
                    var accessor = DataUtilities.GetDataMemberAccessor(this.GetType(), prop.Name);
                    if (prop.CanWrite && accessor != null && accessor.CanRead)
                        prop.SetValue(ruleData, accessor.GetValue(this));
                }
                catch { }
            }

            // if it wasn't set by the rule set result, we will just make it true or false
            // based on the intercept value.
            if (!ruleData.RuleResult.HasValue)
            {
                // Example: with RuleResult null and Intercept true, true is stored; with Intercept
                // false, false is stored. An explicit result, even false, is kept as copied.
                if (this.Intercept)
                    ruleData.ruleResult = true;
                else
                    ruleData.ruleResult = false;
            }

            return ruleData;
        }

    }

    /// <summary>
    /// RuleResultData and Value share one backing field, and GetReturnType reports T so callers can
    /// tell which closed type they hold.
    /// </summary>
    [Writable()]
    [DataContract]
    public abstract class BaseFlowSetRunResult<T> : AbstractFlowSetReturn
    {
        [WritableValue]
        private T _ruleResultData;

        [PropertyHidden()]
        public override object Value
        {
            get
            {
                return _ruleResultData;
            }
            set
            {
                // The cast throws InvalidCastException for a value of another type. For a
                // value-type T, a null value cannot be unboxed and throws as well.
                _ruleResultData = (T)value;
            }
        }

        public override Type GetReturnType()
        {
            return typeof(T);
        }

        [DataMember]
        public T RuleResultData
        {
            get { return _ruleResultData; }
            set { _ruleResultData = value; }
        }

        public override string ToString()
        {
            // For a value-type T this test is never true, so an IntFlowSetRunResult holding 0
            // prints "Result: 0".
            if (RuleResultData == null)
                return "Result: None";
            return "Result: " + RuleResultData.ToString();
        }
    }


    /// <summary>
    /// This untyped variant takes results of any type. The classes below fix T to decimal, double,
    /// int, long, DateTime, bool and string.
    /// </summary>
    [Writable()]
    [DataContract]
    public class FlowSetRunResult : BaseFlowSetRunResult<Object>
    {
    }
    [Writable()]
    [DataContract]
    public class DecimalFlowSetRunResult : BaseFlowSetRunResult<decimal> { }
    [Writable()]
    [DataContract]
    public class DoubleFlowSetRunResult : BaseFlowSetRunResult<double> { }
    [Writable()]
    [DataContract]
    public class IntFlowSetRunResult : BaseFlowSetRunResult<int> { }
    [Writable()]
    [DataContract]
    public class LongFlowSetRunResult : BaseFlowSetRunResult<long> { }
    [Writable()]
    [DataContract]
    public class DateFlowSetRunResult : BaseFlowSetRunResult<DateTime> { }
    [Writable()]
    [DataContract]
    public class BoolFlowSetRunResult : BaseFlowSetRunResult<bool> { }
    [Writable()]
    [DataContract]
    public class StringFlowSetRunResult : BaseFlowSetRunResult<string> { }
}
