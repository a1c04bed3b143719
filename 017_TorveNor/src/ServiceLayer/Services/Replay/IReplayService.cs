/*
 * Declares a contract for recording user sessions under a replay id and playing them back. A
 * separate handler interface lets objects be made unique.
 */
using TorveNor.Design.Flow;
using System.ServiceModel;
using TorveNor.ServiceLayer.Utilities;

namespace TorveNor.ServiceLayer.Services.Replay
{
    public interface IReplayObjectHandler
    {
        /// <summary>
        /// Returns an object, which may differ from the one passed in.
        /// </summary>
        object MakeUnique(object o);
    }

    [ServiceContract(Namespace = ServiceLayerServicesCommon.DecisionsNamespace)]
    public interface IReplayService : IAuthenticatedService
    {
        [OperationContract]
        void StartRecord(AbstractUserContext context, string replayId);

        /// <summary>
        /// Takes no replay id, so the recording that ends is identified from the context alone.
        /// </summary>
        [OperationContract]
        void CompleteRecord(AbstractUserContext context);
        [OperationContract]
        void PlayBackStep(AbstractUserContext context, PlayBackStepInfo stepInfo);
        /// <summary>
        /// Returns a step count, and GetPlayBackStepInfo returns the steps themselves.
        /// </summary>
        [OperationContract]
        int GetStepsInReplay(AbstractUserContext context, string replayId);
        [OperationContract]
        void DeleteReplay(AbstractUserContext context,string replayId);
        [OperationContract]
        string[] GetReplayNames(AbstractUserContext context);
        [OperationContract]
        PlayBackStepInfo[] GetPlayBackStepInfo(AbstractUserContext context, string replayId);

        /// <summary>
        /// The three playback variants take the same session name and replay id and each returns a
        /// string. They differ only in how waits between steps are timed.
        /// </summary>
        [OperationContract]
        string PlaybackRecordingWithRecordedWaitTimes(AbstractUserContext context, string sessionName, string replayId);

        /// <summary>
        /// Uses minTimeInSeconds and maxTimeInSeconds as the range for the artificial waits.
        /// </summary>
        [OperationContract]
        string PlaybackRecordingWithArtificalWaitTimes(AbstractUserContext context, string sessionName, string replayId, int minTimeInSeconds, int maxTimeInSeconds);

        [OperationContract]
        string PlaybackRecordingWithNoWaitTimes(AbstractUserContext context, string sessionName, string replayId);

    }
}
