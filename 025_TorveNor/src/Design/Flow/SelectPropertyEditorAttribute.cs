/*
 * Dropdown-list string editor attribute whose GetValues offers no choices, since it returns an
 * empty array.
 */
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow
{
  public class SelectPropertyEditorAttribute : SelectStringEditorAttribute
  {
    protected override string[] GetValues(object target, MemberInformation member)
    {
      return new string[0];
    }

    public SelectPropertyEditorAttribute() : base(SelectStringEditorType.DropdownList)
    {
    }
  }
}
