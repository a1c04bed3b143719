/*
 * Serializable name-and-data pair that describes one outcome of a step.
 */
using TorveNor.ServiceLayer.Services.ContextData;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Debugging.Events
{
	[DataContract]
	public class Outcome
	{
		public Outcome(string outcomeName , string outcomeData)
		{
			this.OutcomeName = outcomeName;
			this.OutcomeData = outcomeData;
		}

		[DataMember]
		public string OutcomeName { get; set; }

		[DataMember]
		public string OutcomeData { get; set; }

		/// <summary>
		/// Maps each result to an Outcome named by its ResultPath, with the data rendered by
		/// OutcomeFollowedEvent.GetResultDataString; order is kept and an empty input gives an
		/// empty array.
		/// </summary>
		internal static Outcome[] GetOutcomes(ResultData[] results)
		{
			List<Outcome> outcomes = new List<Outcome>();

			foreach(ResultData result in results)
			{
				outcomes.Add(new Outcome(result.ResultPath , OutcomeFollowedEvent.GetResultDataString(result)));
			}

			return outcomes.ToArray();
		}
	}
}
