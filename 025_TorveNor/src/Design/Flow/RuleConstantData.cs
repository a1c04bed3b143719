/*
 * Carries the initiating user's email, id and home folder, plus a start time that is captured when
 * the object is built.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Utilities;
using System;

namespace TorveNor.Design.Flow
{
    /// <summary>
    /// A container for values that should stay constant across a single rule run.
    /// </summary>
    [Writable]
    public class RuleConstantData
    {
		/// <summary>
		/// This constructor leaves StartTime at default(DateTime), because only the three-argument
		/// constructor stamps it.
		/// </summary>
		public RuleConstantData()
		{
		}

		public RuleConstantData(string initiatingUserEmail, string initiatingUserId, string initiatingUserHomeFolder)
        {
            InitiatingUserEmail = initiatingUserEmail;
            InitiatingUserId = initiatingUserId;
            InitiatingUserHomeFolder = initiatingUserHomeFolder;
            StartTime = DateUtilities.Now();
        }
		public string InitiatingUserEmail { get; set; }
		public string InitiatingUserId { get; set; }
		public string InitiatingUserHomeFolder { get; set; }
		/// <summary>
		/// The private setter stops code outside the class from resetting the captured start time.
		/// </summary>
		public DateTime StartTime { get; private set; }
    }
}
