using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;

namespace TorveNor.Design.Flow
{
    public interface IFlowEntityFactory
    {
        /// <summary>
        /// Returns root categories
        /// </summary>
        /// <param name="flowId"></param>
        /// <param name="folderId"></param>
        /// <returns>list of categories</returns>
        string[] GetRootCategories(string flowId, string folderId);

        /// <summary>
        /// fills in the branch of tree below node[] indicated
        /// </summary>
        /// <param name="nodes">list of categories above where are looking</param>
        /// <param name="flowId"></param>
        /// <param name="folderId"></param>
        /// <returns>is unordered</returns>
        string[] GetSubCategories(string[] nodes, string flowId, string folderId);

        /// <summary>
        /// gets the contents of that part of the tree (nodes[]) and all its steps names
        /// as well as descriptions of those steps for the toolbox display, and its stepId
        /// for when it gets selected you have something to create
        /// </summary>
        /// <param name="nodes"></param>
        /// <param name="flowId"></param>
        /// <param name="folderId"></param>
        /// <returns></returns>
        FlowStepToolboxInformation[] GetStepsInformation(string[] nodes, string flowId, string folderId);

        /// <summary>
        /// generates a step of the stepId indicated
        /// </summary>
        /// <param name="nodes">the category path</param>
        /// <param name="stepId"></param>
        /// <returns></returns>
        IFlowEntity CreateStep(string[] nodes, string stepId, StepCreationInfo additionalInfo);
        /// <summary>
        /// Searches the toolbox by text; maxRecords caps how many results come back.
        /// </summary>
        FlowStepToolboxInformation[] SearchSteps(string flowId, string folderId, string searchString, int maxRecords);

        /// <summary>
        /// Loads the existing steps from the <seealso cref="DataDescription"/> provided.
        /// </summary>
        /// <param name="dataDescription"></param>
        /// <param name="flowId"></param>
        /// <param name="folderId"></param>
        /// <returns></returns>
        FlowStepToolboxInformation[] GetStepsInformationForDataDescription(DataDescription dataDescription, string flowId, string folderId);

        /// <summary>
        /// Loads the steps that contain the search string and are compatible with the <seealso cref="DataDescription"/> 
        /// provided.
        /// </summary>
        /// <param name="dataDescription"></param>
        /// <param name="flowId"></param>
        /// <param name="folderId"></param>
        /// <param name="searchString"></param>
        /// <returns></returns>
        FlowStepToolboxInformation[] SearchStepsInformationForDataDescription(DataDescription dataDescription, string flowId, string folderId, string searchString);


        /// <summary>
        /// Finds toolbox steps that can consume the anchor data of the given step in a running flow
        /// session.
        /// </summary>
        FlowStepToolboxInformation[] FindStepsByAnchorData(string flowSessionId, string stepId);
        /// <summary>
        /// Same as FindStepsByAnchorData, narrowed to steps matching the search string.
        /// </summary>
        FlowStepToolboxInformation[] SearchStepsByAnchorData(string flowSessionId, string stepId, string searchString);

        /// <summary>
        /// This gets the list of steps that user marked as favorites in their user settings
        /// 
        /// The folderId is allowed to be null.
        /// 
        /// </summary>
        FlowStepToolboxInformation[] GetFavoriteSteps(string flowId, string folderId);
    }
}
