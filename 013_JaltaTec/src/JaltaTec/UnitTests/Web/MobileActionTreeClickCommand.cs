/*
 * Action-tree step that keeps the base text filter and the base click unchanged.
 */
namespace JaltaTec.UnitTests.Web
{
	public class MobileActionTreeClickCommand : AbstractMobileEntityActionHandler
	{
		public MobileActionTreeClickCommand(string actionName) : base(actionName)
		{
		}
	}
}
