/*
 * Base for property editors that show a drop-down list. GetEditorData sends the entries from
 * GetDropDownOptions under the single key "values", and subclasses override that method to supply
 * them.
 */
using TorveNor.ServiceLayer.Services.ContextData;
namespace TorveNor.Design.Properties.Attributes
{
	public abstract class DropDownEditorAttribute : PropertyEditorDataProviderAttribute
	{
		protected DropDownEditorAttribute(string className, string mvcViewName)
			: base(className, mvcViewName)
		{
		}

		protected DropDownEditorAttribute(string className)
			: base(className)
		{
		}

		/// <summary>
		/// The public default constructor uses the built-in combo editor class.
		/// </summary>
		public DropDownEditorAttribute()
			: base("default:combo")
		{
		}

		public override System.Collections.Generic.Dictionary<string, object> GetEditorData(object target, MemberInformation member)
		{
			return new System.Collections.Generic.Dictionary<string, object>
				{
					{ "values", GetDropDownOptions(target,member) }
				};
		}

		/// <summary>
		/// Returns an empty list unless a subclass overrides it.
		/// </summary>
		public virtual DataPair[] GetDropDownOptions(object target, MemberInformation member)
		{
			return new DataPair[0];
		}
	}
}
