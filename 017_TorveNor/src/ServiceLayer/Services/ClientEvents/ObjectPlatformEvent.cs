/*
 * A platform event that wraps any object, which cannot be changed after construction. The
 * parameterless constructor leaves Value null.
 */
using TorveNor.ServiceLayer.Services.ContextData;

namespace TorveNor.ServiceLayer.Services.ClientEvents
{
    public class ObjectPlatformEvent : IPlatformEvent
    {
        private object value;

        public ObjectPlatformEvent()
        {

        }

        public ObjectPlatformEvent(object value)
        {
            this.value = value;
        }

        public object Value
        {
            get
            {
                return value;
            }
        }
    }
}
