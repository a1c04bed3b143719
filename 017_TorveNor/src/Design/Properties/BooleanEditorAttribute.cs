/*
 * Registers the "default:check" editor once, before the type is first used, and supplies false as
 * the default when the current value is null.
 */
namespace TorveNor.Design.Properties
{
	public sealed class BooleanEditorAttribute : PropertyEditorAttribute, IDefaultValueProvider
	{
        static BooleanEditorAttribute()
        {
            IntersectionContextProvider.AddAllowedEditor("default:check");
        }

		public BooleanEditorAttribute()
			: base("default:check")
		{
		}

		public object GetDefaultValue(object currentValue)
		{
			return currentValue ?? false;
		}
	}
}
