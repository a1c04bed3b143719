/*
 * Declares empty classes that implement IEntitySearchFilter, one for each kind of flow, rule,
 * form, collection, trigger, login and portal behavior filter. None of them adds members, so each
 * one differs from the others only by its type. The regions group the classes for reading and have
 * no effect on the types.
 */
namespace TorveNor.ServiceLayer.Services.SearchFilters
{

    #region Built-In

    /// <summary>
    /// Has no members, so everything it provides comes from IEntitySearchFilter.
    /// </summary>
    public class MessageQueueFlowBehaviorFilter : IEntitySearchFilter
    {
    }

    public class TileReturnFlowBehaviorFilter : IEntitySearchFilter
    {
    }

    public class TilesReturnFlowBehaviorFilter : IEntitySearchFilter
    {
    }

    public class ReportGroupActionFlowBehaviorFilter : IEntitySearchFilter
    {
    }


    #region User Interface

    public class FormAutoCompleteFlowBehaviorFilter : IEntitySearchFilter
    {
    }

    #endregion

    #region Rule Behaviors

    public class EnabledRuleBehaviorFilter : IEntitySearchFilter
    {
    }

    public class DataMemberVisibilityRuleBehaviorFilter : IEntitySearchFilter
    {
    }

    public class ReportColorFlowBehaviorFilter : IEntitySearchFilter
    {
    }

    /// <summary>
    /// The type name is spelled Behaviour, unlike most types here, and references must use that
    /// exact spelling.
    /// </summary>
    public class SubDialogDataFlowBehaviourFilter : IEntitySearchFilter
    {

    }

    #endregion

    #region Collection Behaviors

    public class CollectionSortFlowBehaviorFilter : IEntitySearchFilter
    {

    }

    public class CollectionFilterFlowBehaviorFilter : IEntitySearchFilter
    {

    }

    #endregion

    /// <summary>
    /// Also spelled Behaviour, so its name differs from the Behavior spelling used by its
    /// neighbours.
    /// </summary>
    public class ReportIconFlowBehaviourFilter : IEntitySearchFilter
    {

    }

    public class FormValidationFlowBehaviorFilter : IEntitySearchFilter
    {

    }

    public class UserDefinedFormBehaviorFilter : IEntitySearchFilter
    {

    }

    public class DataRepeaterFormBehaviorFilter : IEntitySearchFilter
    {

    }

    #endregion

    #region App Extensibility

    /// <summary>
    /// Before-step, after-step and error triggers are three separate types, since none of these
    /// classes holds any state that could tell the cases apart.
    /// </summary>
    public class BeforeStepTriggerBehaviorFilter : IEntitySearchFilter
    {
    }

    public class AfterStepTriggerBehaviorFilter : IEntitySearchFilter
    {
    }

    public class ErrorTriggerBehaviorFilter : IEntitySearchFilter
    {
    }

    #endregion

    /// <summary>
    /// Sits outside every region.
    /// </summary>
    public class LoginUserFlowBehaviorFilter : IEntitySearchFilter
    {
    }

    #region System behaviors

    public class DiagramTileFlowBehaviorFilter : IEntitySearchFilter
    {
    }

    public class FlowExecutionTileActionFlowBehaviorFilter : IEntitySearchFilter
    {
    }

    #region Portal
    /// <summary>
    /// The portal filters come in before and after pairs, one pair for project creation and one for
    /// checkin, each as two separate types.
    /// </summary>
    public class BeforeProjectCreationFlowBehaviorFilter : IEntitySearchFilter
    {
    }

    public class AfterProjectCreationFlowBehaviorFilter : IEntitySearchFilter
    {
    }

    public class BeforeCheckinFlowBehaviorFilter : IEntitySearchFilter
    {
    }

    public class AfterCheckinFlowBehaviorFilter : IEntitySearchFilter
    {
    }

    #endregion

    #endregion
}
