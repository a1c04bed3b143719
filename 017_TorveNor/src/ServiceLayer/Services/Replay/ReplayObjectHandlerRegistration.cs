/*
 * Keeps one shared registry, built when the type initializes, whose constructor maps string to
 * StringReplayObjectHandler, so every instance starts with that handler registered.
 */
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Replay
{
    public class ReplayObjectHandlerRegistration : RegistrationBase<IReplayObjectHandler>
    {
        private static ReplayObjectHandlerRegistration instance = new ReplayObjectHandlerRegistration();
        public ReplayObjectHandlerRegistration() {
            this.RegisterObjectForType(typeof(string), new StringReplayObjectHandler());
        }
        public static ReplayObjectHandlerRegistration Instance {
            get { return instance; }
        }
    }
}
