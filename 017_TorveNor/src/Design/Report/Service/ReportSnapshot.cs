/*
 * Persists which snapshot type, stored as a type full name, belongs to a report registration, with
 * the registration id as primary key. Validation returns one fatal issue for each of the two
 * values that is null or empty, so an empty array means both are set.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using System.Collections.Generic;
using System.Data.Common;

namespace TorveNor.Design.Report.Service
{
	[ORMEntity]
	public class ReportSnapshot : BaseORMEntity, IValidationSource
	{
		[ORMPrimaryKeyField]
		string reportRegistrationId;
		[ORMField]
		string snapshotTypeFullName;

		[PropertyHidden]
		public string ReportRegistrationId { get => reportRegistrationId; set => reportRegistrationId = value; }
		[PropertyHidden]
		public string SnapshotTypeFullName { get => snapshotTypeFullName; set => snapshotTypeFullName = value; }

        /// <summary>
        /// Parameterless constructor, left empty so the entity can be created without values and
        /// filled in afterwards.
        /// </summary>
        public ReportSnapshot() { }

		public ReportSnapshot(string reportRegistrationId, string snapshotTypeFullName)
		{
			ReportRegistrationId = reportRegistrationId;
			SnapshotTypeFullName = snapshotTypeFullName;
		}
        public ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> retVal = new List<ValidationIssue>();

			if (string.IsNullOrEmpty(ReportRegistrationId))
			{
				retVal.Add(new ValidationIssue(this, "ReportRegistrationId can't be null!", "ReportRegistrationId can't be null!", BreakLevel.Fatal, nameof(ReportRegistrationId)));
            }
			if (string.IsNullOrEmpty(SnapshotTypeFullName))
			{
				retVal.Add(new ValidationIssue(this, "SnapshotTypeFullName can't be null!", "SnapshotTypeFullName can't be null!", BreakLevel.Fatal, nameof(SnapshotTypeFullName)));
			}
			return retVal.ToArray();
			
        }
    }
}
