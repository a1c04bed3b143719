/*
 * A persisted record of who holds the lease on an action, keyed by the action's unique name, with
 * the leaseholder stored as a field; the parameterless constructor leaves both null.
 */
using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Actions
{
	[ORMEntity]
	public class LeasedAction : BaseORMEntity
	{
		public LeasedAction()
		{
			
		}

		public LeasedAction(string actionUniqueName, string leasedBy)
		{
			this.actionUniqueName = actionUniqueName;
			this.leasedBy = leasedBy;
		}

		[ORMField]
		private string leasedBy;

		[ORMPrimaryKeyField]
		private string actionUniqueName;

		public string ActionUniqueName
		{
			get
			{
				return actionUniqueName;
			}
			set
			{
				actionUniqueName = value;
			}
		}

		public string LeasedBy
		{
			get
			{
				return leasedBy;
			}
			set
			{
				leasedBy = value;
			}
		}
	}
}
