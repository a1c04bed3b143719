/*
 * Registers the "default:nullablecheck" editor once, before the type is first used, and selects it
 * for properties carrying this attribute.
 */
namespace TorveNor.Design.Properties
{
	public sealed class NullableBooleanEditorAttribute : PropertyEditorAttribute
	{
        static NullableBooleanEditorAttribute()
        {
            IntersectionContextProvider.AddAllowedEditor("default:nullablecheck");
        }

		public NullableBooleanEditorAttribute()
			: base("default:nullablecheck")
		{
		}
	}
}
