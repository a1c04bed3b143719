/*
 * Mail address and its display name, both stored through the Writable attributes with no checks.
 */
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Flow.CoreSteps.EMail
{
    [Writable]
    public class EmailAddress
    {
        [WritableValue]
        public string Address { get; set; }
        [WritableValue]
        public string DisplayName { get; set; }
    }
}
