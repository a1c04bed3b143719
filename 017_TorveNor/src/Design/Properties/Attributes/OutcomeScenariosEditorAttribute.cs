/*
 * Attaches the outcome scenarios editor to a property, passing only a short editor name to the
 * base.
 */
using TorveNor.Design.Flow;

namespace TorveNor.Design.Properties.Attributes
{
	public class OutcomeScenariosEditorAttribute : PropertyEditorAttribute
	{
		#region Constructors

        public OutcomeScenariosEditorAttribute() : base("OutcomeScenariosEditor") { }

		#endregion
	}
}
