/*
 * Sealed attribute that selects the editor named "default:readonly", with no MVC name given.
 */
namespace TorveNor.Design.Properties.Attributes
{
    public sealed class ReadonlyEditorAttribute : PropertyEditorAttribute
    {
        public ReadonlyEditorAttribute()
            : base("default:readonly")
        {
        }
    }
}
