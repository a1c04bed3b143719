/*
 * Defines the check-box editors: plain Boolean maps to "default:check" and supplies a default
 * value, while the nullable variant maps to "default:nullablecheck" and supplies none.
 */
namespace TorveNor.Design.Properties
{
    public sealed class BooleanEditorAttribute : PropertyEditorAttribute, IDefaultValueProvider
    {
        public BooleanEditorAttribute()
            : base("default:check")
        {
        }

        /// <summary>
        /// A null current value becomes false, and any other value is returned as is.
        /// </summary>
        public object GetDefaultValue(object currentValue)
        {
            return currentValue ?? false;
        }
    }
	
	public sealed class NullableBooleanEditorAttribute : PropertyEditorAttribute
	{
		public NullableBooleanEditorAttribute():base("default:nullablecheck")
		{
		}
	}
}
