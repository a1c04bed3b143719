/*
 * Form-oriented behavior filed under the Forms category; implementing ISyncFlowBehavior makes the
 * inherited validation warn about async steps.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Form;
using TorveNor.Utilities.ObjectResolver;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow
{
	public class DefaultFormBehavior : DefaultFlowBehavior, ISyncFlowBehavior
	{
		public override string Name
		{
			get
			{
				return GetType() == typeof(DefaultFormBehavior) ? "Default Form Behavior Flow" : StringUtils.SplitCamelCaseString(GetType().Name, false);
			}
		}

		public override string Category
		{
			get
			{
				return "Forms";
			}
		}

		public override bool IncludeInRecentResults => true;

		/// <summary>
		/// Returns true for every flow, ignoring ShowFlowInputs.
		/// </summary>
		public override bool ShowFlowInputData(Flow f)
		{
			return true;
		}

		public override string CreateGalleryImage => "behavior icons|form.svg";
	}
}
