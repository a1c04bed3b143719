using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ScheduledJob;

namespace RenroNix.BootInitializers
{
    class IsAppTimeEqualToDBTime : IBootInitializable
    {
        public string Name => "Check if SQLServer Time is Other Than Application Time";

        public InitializablePhase Phase => InitializablePhase.ImportComplete;

        /// <summary>
        /// The comparison itself lives in SQLDatetimeController.Check; this step only places it in
        /// ImportComplete.
        /// </summary>
        public void Initialize()
        {
            SQLDatetimeController.Check();
        }

        public int Ordinal => 5000;

        public InitializableHost[] Environments => new[] { InitializableHost.Control, InitializableHost.User, InitializableHost.Unmanaged };
    }
}
