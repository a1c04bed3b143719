/*
 * Defines the debug events raised while a rule runs. A base event holds the rule ID, tracking ID
 * and creation time. Derived events cover an exception in the rule or in one step, a step about to
 * execute with its input, a step that has executed with its result and evaluation, and completion
 * of the whole rule. Each internal constructor chains to RuleDebugEvent's, which stamps EventTime
 * from DateUtilities.Now. The completion event derives its reported result from the output path
 * and turns the output value into text for display.
 */
using TorveNor;
using TorveNor.Design.Flow.Service.Debugging.DebugData;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Debugging.Events
{
	/// <summary>
	/// Base class for rule debug events
	/// </summary>
	[DataContract]
	[KnownType(typeof(RuleExceptionEvent))]
	[KnownType(typeof(RuleStepExecutedEvent))]
	[KnownType(typeof(RuleExecutionCompletedEvent))]
	public class RuleDebugEvent : IPlatformEvent, ILocalPlatformEvent
	{
		[DataMember]
		public DateTime EventTime { get; set; }

		[DataMember]
		public string RuleTrackingId { get; set; }

		[DataMember]
		public string RuleId { get; set; }

		public RuleDebugEvent()
		{
			this.EventTime = DateUtilities.Now();
		}
		internal RuleDebugEvent( string ruleId , string ruleTrackingId )
			: this()
		{
			this.RuleId = ruleId;
			this.RuleTrackingId = ruleTrackingId;
		}
	}

	[DataContract]
	[KnownType(typeof(RuleStepExceptionEvent))]
	public class RuleExceptionEvent : RuleDebugEvent
	{
		[DataMember]
		public string ExceptionName { get; set; }

		[DataMember]
		public string ExceptionType { get; set; }

		[DataMember]
		public string ExceptionStackTrace { get; set; }

		public RuleExceptionEvent() { }
		internal RuleExceptionEvent( string ruleId , string ruleTrackingId , Exception ex )
			: base(ruleId , ruleTrackingId)
		{
			// A null exception is allowed: the name becomes "n/a", and the type and stack trace
			// become empty strings.
			this.ExceptionName = ( ex == null ) ? "n/a" : ex.Message;
			this.ExceptionType = ( ex == null ) ? string.Empty : ex.GetType().FullName;
			this.ExceptionStackTrace = ( ex == null ) ? string.Empty : ex.StackTrace;
		}
	}

	[DataContract]
	public class RuleStepExecutingEvent : RuleDebugEvent
	{
		[DataMember]
		public string RuleStepId { get; set; }

		[DataMember]
		public string RuleStepName { get; set; }

		[DataMember]
		public string InputData { get; set; }

		public RuleStepExecutingEvent() { }
		/// <summary>
		/// The input data arrives already as a string, and this event stores it as given.
		/// </summary>
		internal RuleStepExecutingEvent( string ruleId , string ruleTrackingId, string ruleStepId, string ruleStepName, string data)
			: base(ruleId , ruleTrackingId)
		{
			RuleStepId = ruleStepId;
			RuleStepName = ruleStepName;
			InputData = data;
		}
	}

	[DataContract]
	public class RuleStepExceptionEvent : RuleExceptionEvent
	{
		[DataMember]
		public string RuleStepId { get; set; }

		public RuleStepExceptionEvent() { }
		/// <summary>
		/// Reuses the exception handling of RuleExceptionEvent, including the null-exception
		/// defaults, and adds the step ID.
		/// </summary>
		internal RuleStepExceptionEvent( string ruleId , string ruleTrackingId , string ruleStepId , Exception ex )
			: base(ruleId , ruleTrackingId , ex)
		{
			this.RuleStepId = ruleStepId;
		}
	}
	
	[DataContract]
	public class RuleStepExecutedEvent : RuleDebugEvent
	{
		[DataMember]
		public string RuleStepId { get; set; }

		[DataMember]
		public RuleExecutionResult Result { get; set; }

		[DataMember]
		public string RuleStepName { get; set; }

		[DataMember]
		public RuleStepEvaluation Evaluation { get; set; }

		public RuleStepExecutedEvent() { }
		internal RuleStepExecutedEvent( string ruleId , string ruleTrackingId , string ruleStepId , string ruleStepName , RuleExecutionResult result, RuleStepEvaluation evaluation)
			: base(ruleId , ruleTrackingId)
		{
			RuleStepId = ruleStepId;
			RuleStepName = ruleStepName;
			Result = result;
			Evaluation = evaluation;
		}
	}

	[DataContract]
	public class RuleExecutionCompletedEvent : RuleDebugEvent
	{
		/// <summary>
		/// The output path and raw value are internal and carry no DataMember, so they are not
		/// serialized; only the Result and OutputValueInfo derived from them are.
		/// </summary>
		internal RuleOutputPath OutputPath { get; private set; }
		internal object OutputValue { get; private set; }

		[DataMember]
		public RuleExecutionResult Result 
		{
			// Result is computed from OutputPath on every read, and the setter discards whatever
			// is assigned.
			get
			{
				return GetExecutionResultFromPath(OutputPath);
			}
			set
			{
			}
		}

		[DataMember]
		public string OutputValueInfo { get; set; }

		[DataMember]
		public string LastRuleStepId { get; set; }

		[DataMember]
		public DateTime EndEventTime { get; set; }

		public RuleExecutionCompletedEvent() { }
		internal RuleExecutionCompletedEvent( string ruleId , string ruleTrackingId, string lastRuleStepId, RuleOutputPath outputPath, object outputValue )
			: base(ruleId , ruleTrackingId)
		{
			OutputPath = outputPath;
			OutputValue = outputValue;
			LastRuleStepId = lastRuleStepId;
			// The text form is fixed at construction from the value passed in.
			OutputValueInfo = ConvertOutputValueToString(outputValue);
		}

		private string ConvertOutputValueToString ( object outputValue )
		{
			// A DataPair array is written as compact JSON with null members left out. Any other
			// value goes through Convert.ToString, which gives an empty string for null and
			// otherwise the object's own string conversion.
			if( outputValue is DataPair[])
			{
				return JsonConvert.SerializeObject(outputValue, Formatting.None,
					new JsonSerializerSettings()
					{
						NullValueHandling = NullValueHandling.Ignore
					});
			}

			return Convert.ToString( outputValue );
		}

		static RuleExecutionResult GetExecutionResultFromPath( RuleOutputPath path )
		{
			// Any path other than False or MissingData, including unexpected values, is reported
			// as True.
			RuleExecutionResult result = RuleExecutionResult.True;
			// Example: a False path yields False, and MissingData yields MissingData.
			if( path == RuleOutputPath.False )
				result = RuleExecutionResult.False;
			else if( path == RuleOutputPath.MissingData )
				result = RuleExecutionResult.MissingData;

			return result;
		}
	}
}
