/*
 * Declares a page component that adds nothing beyond JSBasedComponent's own behavior.
 */
using TorveNor.Design.Form;

namespace TorveNor.Design.Form.JSBased
{
	public class JSBasedPageComponent : JSBasedComponent
	{
		public JSBasedPageComponent()
				: base()
		{
			
		}
	}
}
