/*
 * Records how a run ended. A CompletedResult holds one BranchResult per result path, each with
 * that path's name/value pairs. A StoppedResult marks a stop, and an ExceptionResult keeps a
 * failure as strings. Each result is time-stamped when it is constructed in code.
 * CompletedResult.Equals matches branches by ResultPath, and BranchResult.Equals matches pairs by
 * Name. Fields carry WritableValue and properties carry DataMember, so the two serializers may
 * read the same value through different members.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Execution
{

    /// <summary>
    /// Both the data contract and the Writable store need the subclasses listed as known types.
    /// StoppedResult is in the KnownType list here as well.
    /// </summary>
    [Writable()]
    [ReflectionSize()]
    [KnownType(typeof(ExceptionResult))]
    [KnownType(typeof(CompletedResult))]
    [KnownType(typeof(StoppedResult))]
    [DataContract]
    public abstract class AbstractResultState
    {
        /// <summary>
        /// DataContractSerializer does not run field initializers, so a deserialized result gets
        /// its date only from the serialized value.
        /// </summary>
        [DataMember]
        [WritableValue()]
        public DateTime ResultDate
        {
            get { return resultDate; }
            set { resultDate = value; }
        }

        private DateTime resultDate = DateUtilities.Now();

        protected AbstractResultState()
        {
        }
    }

    /// <summary>
    /// The outcome of a step that finished along one or more result paths, with any flow output
    /// pairs.
    /// </summary>
    [DataContract]
    [Writable()]
    public class CompletedResult : AbstractResultState
    {
        /// <summary>
        /// Stays null after the parameterless constructor; the Results getter hides this by
        /// returning a new empty array.
        /// </summary>
        [WritableValue()]
        private BranchResult[] results;

        public CompletedResult()
        {
        }

        /// <summary>
        /// Neither constructor sets this, and Equals and ToString ignore it.
        /// </summary>
        [WritableValue()]
        [DataMember]
        public DataPair[] FlowOutputValues { get; set; }

        /// <summary>
        /// A null array throws. A single element is wrapped directly, so a null sole element throws
        /// inside BranchResult. Longer arrays skip null entries: [a, null, b] gives two branches
        /// and [null] throws. An empty array gives no branches.
        /// </summary>
        public CompletedResult(ResultData[] stepResults) : base()
        {
            if (stepResults == null)
                throw new Exception("Step results is null.  Step results must be provided when step is complete.");
            // This path bypasses the null filter below, so a one-element array must hold a
            // non-null entry.
            if (stepResults.Length == 1)
            {
                this.results = new BranchResult[]
                             {
                                 new BranchResult(stepResults[0])
                             };
            }
            else
            {
                List<BranchResult> lstResults = new List<BranchResult>();
                foreach (ResultData data in stepResults)
                {
                    // Because nulls are dropped, Results can be shorter than stepResults.
                    if (data != null)
                        lstResults.Add(new BranchResult(data));
                }
                this.results = lstResults.ToArray();
            }
        }

        [DataMember]
        [WritableValue()]
        public BranchResult[] Results
        {
            get { if (results == null) return new BranchResult[] { }; else return results; }
            set { results = value; }
        }

        /// <summary>
        /// Two completed results are equal when AreArraysEqual accepts both Results arrays. Each
        /// branch here must also find a branch in the other with the same ResultPath that equals
        /// it. Only the first branch with that path is checked. For any other type, base.Equals
        /// applies, which is reference equality since AbstractResultState does not override it.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is CompletedResult)
            {
                CompletedResult data = obj as CompletedResult;
                if (!ArrayUtilities.AreArraysEqual(data.Results, this.Results, true))
                    return false;
                else
                {
                    // Branches are matched by path rather than by position in the array.
                    foreach (BranchResult rd in Results)
                    {
                        BranchResult newrd = data.Results.FirstOrDefault(x => x.ResultPath == rd.ResultPath);
                        if (newrd == null)
                            return false;
                        if (!rd.Equals(newrd))
                            return false; ;
                    }
                    return true;
                }
            }
            else
                return base.Equals(obj);
        }

        /// <summary>
        /// Every instance returns the same code, so equal results always hash alike, and all
        /// CompletedResult objects share one hash value.
        /// </summary>
        public override int GetHashCode()
        {
            return "CompletedResultData".GetHashCode();
        }

        public override string ToString()
        {
            // Two branches with paths Yes and No give "Completed : Yes,No"; with no branches the
            // text is "Completed : ".
            return "Completed : " + ((Results == null) ? "Unknown" : string.Join(",", Results.Select(r => r.ResultPath).ToArray()));
        }
    }

    /// <summary>
    /// A result marking that execution was stopped, with its own stop time beside ResultDate.
    /// </summary>
    [DataContract]
    [Writable()]
    public class StoppedResult : AbstractResultState
    {
        /// <summary>
        /// Like resultDate, this is set only when the object is constructed in code; deserialized
        /// copies take the stored value.
        /// </summary>
        [WritableValue()]
        private DateTime stoppedTime = DateUtilities.Now();
        public StoppedResult()
        {
        }

        [DataMember]
        public DateTime StoppedTime
        {
            get { return stoppedTime; }
            set { stoppedTime = value; }
        }
    }

    /// <summary>
    /// One result path taken by a step, with the name/value pairs produced on it.
    /// </summary>
    [DataContract]
    [Writable()]
    public class BranchResult
    {
        [WritableValue()]
        private string resultPath;
        [WritableValue()]
        private DataPair[] resultData;

        public BranchResult()
        {
        }

        /// <summary>
        /// A null input throws before anything is read. Otherwise the pairs come from ToDataPairs
        /// and the path is copied as is.
        /// </summary>
        public BranchResult(ResultData stepResult)
        {
            if (stepResult == null)
                throw new Exception("Step result is null.  Step results must be provided when step is complete.");
            resultData = stepResult.ToDataPairs();
            resultPath = stepResult.ResultPath;
        }

        [DataMember]
        public string ResultPath
        {
            get { return resultPath; }
            set { resultPath = value; }
        }

        [DataMember]
        public DataPair[] ResultData
        {
            // Never returns null, so Equals can enumerate it without a null check.
            get { if (resultData == null) return new DataPair[] { }; else return resultData; }
            set { resultData = value; }
        }

        /// <summary>
        /// Equal when the paths match by ordinal string comparison and AreArraysEqual accepts both
        /// pair arrays. Each pair here must also find a pair with the same Name in the other that
        /// equals it. Any other type falls back to reference equality.
        /// </summary>
        public override bool Equals(object obj)
        {
            if (obj is BranchResult)
            {
                BranchResult data = obj as BranchResult;
                if (data.ResultPath != this.ResultPath)
                    return false;
                else if (!ArrayUtilities.AreArraysEqual(data.ResultData, this.ResultData, true))
                    return false;
                else
                {
                    // The collection is the ResultData property. Inside the body the name
                    // ResultData is the current pair, while data.ResultData still reads the other
                    // object's property.
                    foreach( DataPair ResultData in ResultData)
                    {
                        DataPair newResult = data.ResultData.FirstOrDefault(x => x.Name == ResultData.Name);
                        if (newResult == null)
                            return false;
                        if (!ResultData.Equals(newResult))
                            return false;
                    }
                    return true;
                }
            }
            else
                return base.Equals(obj);
        }

        /// <summary>
        /// Hashing on ResultPath fits Equals, which requires equal paths. A null path falls back to
        /// object.GetHashCode.
        /// </summary>
        public override int GetHashCode()
        {
            if (ResultPath != null)
                return ResultPath.GetHashCode();
            else
                return base.GetHashCode();
        }
    }

    /// <summary>
    /// A failure kept as plain strings and a code, so it can be stored without the exception
    /// object.
    /// </summary>
    [DataContract]
    [Writable()]
    public class ExceptionResult : AbstractResultState
    {
        /// <summary>
        /// Neither constructor sets this, so it stays 0 unless assigned through ExceptionCode.
        /// </summary>
        [WritableValue()]
        private int exceptionCode;
        [WritableValue()]
        private string exceptionType;
        [WritableValue()]
        private string exceptionMessage;
        [WritableValue()]
        private string exceptionText;

        public ExceptionResult()
        {
        }

        /// <summary>
        /// Keeps the exception's full type name, its Message, and its ToString text, which includes
        /// the stack trace and inner exceptions. A null ex throws NullReferenceException on the
        /// first line.
        /// </summary>
        public ExceptionResult(Exception ex)
            : base()
        {
            this.exceptionType = ex.GetType().FullName;
            this.exceptionMessage = ex.Message;
            this.exceptionText = ex.ToString();
            // The field initializer already ran before this body, so this replaces that value with
            // a reading taken after the strings are copied.
            this.exceptionTime = DateUtilities.Now();
            this.ExceptionObject = ex;
        }

        /// <summary>
        /// Has neither DataMember nor WritableValue, so it is not in the data contract, and a
        /// deserialized copy holds null here.
        /// </summary>
        public Exception ExceptionObject { get; set; }

        /// <summary>
        /// Declared after the constructor, but its initializer still runs before any constructor
        /// body.
        /// </summary>
        [WritableValue()]
        private DateTime exceptionTime = DateUtilities.Now();
        [DataMember]
        public DateTime ExceptionTime
        {
            get { return this.exceptionTime; }
            set { this.exceptionTime = value; }
        }

        [DataMember]
        public string ExceptionType
        {
            get { return this.exceptionType; }
            set { this.exceptionType = value; }
        }

        [DataMember]
        public string ExceptionMessage
        {
            get { return this.exceptionMessage; }
            set { this.exceptionMessage = value; }
        }

        [DataMember]
        public string ExceptionText
        {
            get { return this.exceptionText; }
            set { this.exceptionText = value; }
        }

        [DataMember]
        public int ExceptionCode
        {
            get { return this.exceptionCode; }
            set { this.exceptionCode = value; }
        }
    }
}
