/*
 * When the owner is notified of unit tests; Always is the default value (0).
 */
using System.Xml.Serialization;

namespace TorveNor.Design
{
    public enum UnitTestNotificationToOwnerType
    {
        Always,
        OnFailures
    }
}
