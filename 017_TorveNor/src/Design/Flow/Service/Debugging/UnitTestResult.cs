using TorveNor.Data.ORMapper;
using TorveNor.Utilities;
using System;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Debugging
{
	/// <summary>
	/// The outcome of the last run of a unit test, stored under the id of the unit test: whether it
	/// passed, and the break messages telling why it did not.
	/// </summary>
	[DataContract]
	[ORMEntity("unit_test_result")]
	public class UnitTestResult : BaseORMEntity
	{
		[ORMPrimaryKeyField]
		private string id;

		[ORMField]
		private TestResult result;

		[ORMField(typeof(StringArrayFieldConverter))]
		private string[] breakMessages;

		[ORMField]
		private DateTime runDate = DateUtilities.Now();

		public UnitTestResult()
		{
		}

		public UnitTestResult(TestResult result, params UnitTestBreak[] breaks)
		{
			this.result = result;
			this.Breaks = breaks;
		}

		/// <summary>
		/// The id of the unit test this is the result of.
		/// </summary>
		[DataMember]
		public string Id
		{
			get { return id; }
			set { id = value; }
		}

		[DataMember]
		public TestResult Result
		{
			get { return result; }
			set { result = value; }
		}

		[DataMember]
		public UnitTestBreak[] Breaks
		{
			get { return (breakMessages ?? new string[0]).Select(m => new UnitTestBreak(m)).ToArray(); }
			set { breakMessages = (value ?? new UnitTestBreak[0]).Where(b => b != null).Select(b => b.BreakMessage).ToArray(); }
		}

		[DataMember]
		public DateTime RunDate
		{
			get { return runDate; }
			set { runDate = value; }
		}
	}
}
