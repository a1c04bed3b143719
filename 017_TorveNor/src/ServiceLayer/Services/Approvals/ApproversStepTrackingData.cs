/*
 * Plain holder for approval step state: the levels already processed, the current level and an
 * integer index for it. It has no behavior and enforces no link between these properties.
 */
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.Accounts;
using System;
using TorveNor.Design.Properties;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow;
using System.Runtime.CompilerServices;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.ServiceLayer.Services.Approvals
{
	[Obsolete(ApprovalsHelper.ApprovalChainObsoleteMessage)]
	public sealed class ApproversStepTrackingData
	{
		public ApprovalData[] LevelHistory { get; set; }
		public ApprovalData CurrentLevel { get; set; }
		public int CurrentLevelIndex { get; set; }
	}
}
