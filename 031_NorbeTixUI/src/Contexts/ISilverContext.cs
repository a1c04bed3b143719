/*
 * Defines the context handed to a hosted screen: it supplies adorner layers, takes a background
 * worker at initialization, and exposes the root panel plus designer mode and designer
 * information. The many interfaces below all derive from it and add no members, so each kind of
 * screen can ask for, or be given, a context of its own distinct type while the shared members
 * stay the same.
 */
using System.Windows.Controls;
using NorbeTix.UI.Workers;
using NorbeTix.UI.Adorners;
using TorveNor.Design.Flow.Mapping;

namespace NorbeTix.UI.Contexts
{
    /// <summary>
    /// Summary description for ISilverContext
    /// </summary>
    public interface ISilverContext : IAdornerLayerProvider
    {
        /// <summary>
        /// Hands the context the background worker it is set up with.
        /// </summary>
        void Initialize(IBackgroundWorker worker);

        /// <summary>
        /// Exposed as the general Panel type, so any concrete panel can fill this role.
        /// </summary>
        Panel RootPanel { get; }
        bool IsDesigner { get; }
        DesignerInformation DesignerInformation { get; }
    }

    /// <summary>
    /// Adds no members; like each interface after it, it serves only as a distinct type for one
    /// kind of context.
    /// </summary>
    public interface IAccessTokenBasedContext : ISilverContext
    {
    }

    public interface IAdditionalDataFormContext : ISilverContext
    {
    }

    public interface IContactNumberDetailsFormContext : ISilverContext
    {
    }

    public interface IContactProfileDetailsFormContext : ISilverContext
    {
    }

    public interface ICustomFormContext : ISilverContext
    {
    }


    public interface IDesignerRunFormContext : ISilverContext
    {
    }

    public interface IDisconnectFormContext : ISilverContext
    {
    }

    public interface IEventTaskFormContext : ISilverContext
    {
    }

    public interface IFlowQuestionContext : ISilverContext
    {
    }

    public interface IFlowStartContext : ISilverContext
    {
    }

    public interface IFlowStepFormContext : ISilverContext
    {
    }

    public interface IFlowStepMultipleDefaultFormContext : ISilverContext
    {
    }

    public interface IFlowUserTaskFormContext : ISilverContext
    {
    }

    public interface IFolderSecurityFormContext : ISilverContext
    {
    }

    public interface IGenericFormSettingsContext : ISilverContext
    {
    }

    public interface IGenericWaitFormContext : ISilverContext
    {
    }

    public interface ILoadingFormContext : ISilverContext
    {
    }

    public interface ILoginFormContext : ISilverContext
    {
    }

    public interface IMessageDetailsFormContext : ISilverContext
    {
    }

    public interface INewCustomFormSetupContext : ISilverContext
    {
    }

    public interface IPasswordResetFormContext : ISilverContext
    {
    }

    public interface IPropertyGridContext : ISilverContext
    {
    }

    public interface IQueueExceptionReportContext : ISilverContext
    {
    }

    public interface IRenderFormContext : ISilverContext
    {
    }

    public interface IReplyAllQuestionFormContext : ISilverContext
    {
    }

    public interface IReportExceptionContext : ISilverContext
    {
    }

    public interface IScheduleTaskFormContext : ISilverContext
    {
    }

    public interface ISerializedStateContext : ISilverContext
    {
    }

    public interface ISubFlowStepFormContext : ISilverContext
    {
    }

    public interface IUserMessagesContext : ISilverContext
    {
    }

    public interface IViewEntitiesContext : ISilverContext
    {
    }
}
