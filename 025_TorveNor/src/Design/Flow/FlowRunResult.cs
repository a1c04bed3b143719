/*
 * Holds the outcome of one flow run: tracking id, flow name, start and end times, input data and
 * the user who started it, all set by callers. SetResultState stores the final result state and
 * checks its runtime type. It then sets the matching flag and any time or message that state
 * carries, which the read-only properties expose.
 */
using System;
using TorveNor.Design.Flow.Service.Execution;
using System.Web.Services;
using TorveNor.ServiceLayer.Services.ContextData;
using Newtonsoft.Json;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
    public class FlowRunResult
    {
        string flowTrackingId;
        string flowName;
        AbstractResultState resultState;
        DateTime flowStart;
        DateTime flowEnd;
        DataPair[] inputData;

        bool rsEndedInException;
        /// <summary>
        /// Nullable times stay null until a matching result state supplies them.
        /// </summary>
        DateTime? rsExceptionTime = null;
        string rsExceptionMessage;

        bool rsIsCompleted;
        DateTime? rsCompletedTime = null;

        bool rsIsStopped;
        DateTime? rsStoppedTime = null;

        
        public FlowRunResult()
        {

        }

        public DataPair[] InputData
        {
            get{
                return inputData;
            }
            set
            {
                this.inputData = value; 
            }   
        }


        public string FlowTrackingId
        {
            get
            {
                return flowTrackingId;
            }
            set
            {
                flowTrackingId = value;
            }
        }

        /// <summary>
        /// The resolved name of the running Flow.
        /// </summary>
        public string FlowName
        {
            get
            {
                return flowName;
            }
            set
            {
                flowName = value;
            }
        }

        /// <summary>
        /// An ExceptionResult records its message and time, a CompletedResult sets only the
        /// completed flag, and a StoppedResult records its stop time. Any other state is stored
        /// without setting a flag. Flags are only set here, never cleared, so a later call with
        /// another state type leaves both flags true.
        /// </summary>
        public void SetResultState(AbstractResultState state)
        {
            this.resultState = state;

            // Do some stuff for the flow result state
            if (state is ExceptionResult)
            {
                this.rsEndedInException = true;
                this.rsExceptionMessage = ((ExceptionResult)state).ExceptionMessage;
                this.rsExceptionTime = ((ExceptionResult)state).ExceptionTime;
            }
            else if (state is CompletedResult)
            {
                this.rsIsCompleted = true;
            }
            else if (state is StoppedResult)
            {
                this.rsIsStopped = true;
                this.rsStoppedTime = ((StoppedResult) state).StoppedTime;
            }
        }

        /// <summary>
        /// Returns the state last passed to SetResultState, or null before any call.
        /// </summary>
        public AbstractResultState GetResultState()
        {
            return this.resultState;
        }


        public DateTime FlowStart
        {
            get
            {
                return flowStart;
            }
            set
            {
                flowStart = value;
            }
        }

        public DateTime FlowEnd
        {
            get
            {
                return flowEnd;
            }
            set
            {
                flowEnd = value;
            }
        }

        /// <summary>
        /// The userName that ran this Flow. 
        /// </summary>
        public string StartedByUser { get; set;  }

        /// <summary>
        /// True once an ExceptionResult has been passed to SetResultState.
        /// </summary>
        public bool IsEndedByException
        {
            get
            {
                return rsEndedInException;
            }
        }
        public DateTime? ExceptionTime
        {
            get { return rsExceptionTime; }
        }
        public string  ExceptionMessage
        {
            get { return rsExceptionMessage; }
        }

        public bool  IsCompleted
        {
            get { return rsIsCompleted; }
        }
        public DateTime? CompletedTime
        {
            get { return rsCompletedTime; }
        }

        public bool  IsStopped
        {
            get { return rsIsStopped; }
        }
        public DateTime? StoppedTime
        {
            get { return rsStoppedTime; }
        }


    }
}
