/*
 * Holds the statistics shared by every sample set run: size, timings, the auto-rerun flag and the
 * collected errors. The KnownType attributes let both subclasses serialize through this base type.
 * Summarize is called after the run to derive the timing values.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Debugging.Samples
{
    [DataContract]
    [KnownType(typeof(RuleSampleSetEvaluation))]
    [KnownType(typeof(SampleSetDataCoverage))]
    public class SampleSetStatistics
    {
        internal const int AutoRerunLimit = 250;
        [DataMember]
        public ValidationIssue[] Errors { get; protected set; } = new ValidationIssue[0];

        public SampleSetStatistics() : base()
        {
        }
        [DataMember]
        public int Size { get; protected set; }
        [DataMember]
        public TimeSpan PerItemTime { get; protected set; }
        [DataMember]
        public bool AutoRerun { get; protected set; }
        [DataMember]
        public TimeSpan TotalTime { get; protected set; }
        [DataMember]
        public int ErrorNumber { get; protected set; }

        public virtual void Summarize(int size, TimeSpan totalTime)
        {
            Size = size;
            TotalTime = totalTime;
            // A zero size gives zero per-item time instead of dividing by zero; for example, 10
            // seconds over 4 items gives 2.5 seconds.
            PerItemTime = Size == 0 ? new TimeSpan(0) : new TimeSpan(TotalTime.Ticks / Size);
            // Auto-rerun applies only to sets of 250 items or fewer.
            AutoRerun = Size <= AutoRerunLimit;
        }
        public void CountException(Exception ex)
        {
            ErrorNumber++;
            // Each exception adds one Fatal issue carrying its message. Errors is reassigned with
            // the result of Add.
            Errors = Errors.Add<ValidationIssue>(new ValidationIssue(ex.Message, null, BreakLevel.Fatal));
        }
    }
}
