using System.Linq;

using TorveNor.Design.Flow;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow
{
	/// <summary>
	/// Sync flow behaviour, with no rollback. It is validated through ISyncFlowBehavior.
	/// </summary>
	public class SycnFlowBehavior : DefaultFlowBehavior, ISyncFlowBehavior
	{
		/// <summary>
		/// The behaviour is in recent results only for this exact type, not for subclasses.
		/// </summary>
		public override bool IncludeInRecentResults => GetType() == typeof(SycnFlowBehavior);

		/// <summary>
		/// This declares a new virtual rather than an override, so a call through
		/// DefaultFlowBehavior still uses the base Name.
		/// </summary>
		public virtual string Name
		{
			get
			{
				// All Sync Flow behavior subclasses will be named "Default Flow Behavior (Sync)" in order to hide them from the original UI
				return "Default Flow Behavior (Sync)";
			} 
		} 

		public override string FavoritesAndRecentKey
		{
			get
			{
				// SyncFlow is hardcoded in the JS to be associated with the recents btn
				return "SyncFlow";
			}
		}
		public override bool RollbackEnabled
		{
			get
			{
				return false;
			}
		}

		public override string CreateGalleryImage => "behavior icons|sync.svg";
	}
}
