/*
 * Action-tree step that first narrows to span.ui-btn-text descendants, then applies the base text
 * filter and clicks like the base.
 */
namespace JaltaTec.UnitTests.Web
{
	public class MobileActionTreeExpandCommand : AbstractMobileEntityActionHandler
	{
		public MobileActionTreeExpandCommand(string actionName) : base(actionName)
		{
		}

		public override string GetContainerQuery()
		{
			string query = $"find('span.ui-btn-text').{base.GetContainerQuery()}";
			return query;
		}
	}
}
