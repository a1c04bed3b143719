/*
 * Declares an empty public class named OVERRIDES that has no members.
 */
namespace RalroRel.Helpers
{
    public class OVERRIDES
    {
    }
}
