/*
 * Supplies editable properties for one diagram of a data design session by wrapping that diagram
 * in a ReflectionContextProvider added to the track-change base provider.
 */
using TorveNor.Design.Properties;

namespace TorveNor.Design.Flow.Service.Edit.InputData.ContextProviders
{
    public class DataDiagramContextProvider : DesignerTrackChangeContextProvider
    {
        private readonly string sessionId;
        private readonly string inputDataId;
        private readonly DataDesignerSurfaceType surfaceType;

        public DataDiagramContextProvider(DataDesignSession session, DataDesignerSurfaceType surfaceType, string inputDataId) : base(session, null)
        {
            sessionId = session.SessionId;
            this.surfaceType = surfaceType;
            this.inputDataId = inputDataId;
            // The session is looked up again by id, and the diagram is fetched with throwError
            // true, so an unknown diagram fails in this constructor.
            var propertyProvider = new ReflectionContextProvider(DataDesignerService.GetSession(sessionId).GetSurface(this.surfaceType).GetDiagram(inputDataId, true));
            AddProvider(propertyProvider);
        }
    }
}
