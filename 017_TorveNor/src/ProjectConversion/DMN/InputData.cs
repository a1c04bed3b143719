/*
 * Named, id-bearing element kind that adds no members to NamedElement.
 */
namespace TorveNor.ProjectConversion.DMN
{
    public class InputData : NamedElement
    {
    }
}
