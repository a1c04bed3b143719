/*
 * Registers SmtpServerSettingsCustomSerializer as the serializer for SmtpServerSettings when
 * Initialize is called.
 */
using TorveNor.Utilities.Data;
using TorveNor.Utilities.Notification;
using TorveNor.ServiceLayer;

namespace TorveNor.Data.Utilities
{
    public class RegisterCustomSerializers : IInitializable
    {
        public void Initialize()
        {
            SerializationUtilities.RegisterCustomSerializer(typeof(SmtpServerSettings), new SmtpServerSettingsCustomSerializer());
        }
    }
}
