/*
 * Holds the module's default connection values (host, port, queue manager, channel, user name,
 * password) as stored fields and manages the queue entities kept through the ORM. Initialize
 * registers the create, control and export hooks with the messaging folder and flow code, then
 * does a full resync of every stored queue. SyncQueues is the shared path for the start, resync
 * and startup actions. It stops the queues, optionally unregisters them and registers fresh
 * IBMMessageQueueImpl instances, restarts them, and then reinitializes the startup message
 * handlers. Failures for single queues are collected and reported once at the end.
 */
namespace Decisions.IBMMQ;

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Text;
using TorveNor;
using TorveNor.Data.Messaging;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.Administration;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.ServiceLayer.Utilities;

/// <summary>
/// Each property setter raises PropertyChanged with its own name, so bound editors refresh as soon
/// as a default is changed.
/// </summary>
public class IBMMQSettings : AbstractModuleSettings, IInitializable, INotifyPropertyChanged
{
    /// <summary>
    /// Groups all six default properties under one heading, ordered by their classification numbers
    /// 0 through 50.
    /// </summary>
    private const string SECTION_SETTINGS = "Default IBM MQ Settings";

    [WritableValue]
    [ORMField]
    private string host;

    [WritableValue]
    [ORMField]
    private int? port;

    [WritableValue]
    [ORMField]
    private string queueManager;

    [WritableValue]
    [ORMField]
    private string channel;

    [WritableValue]
    [ORMField]
    private string username;

    [WritableValue]
    [ORMField]
    private string password;

    /// <summary>
    /// Shared by Queues and FindIBMMQ to read the stored IBMMessageQueue entities.
    /// </summary>
    private ORM<IBMMessageQueue> orm = new ORM<IBMMessageQueue>();

    /// <summary>
    /// Runs a fresh fetch on every access, so each caller gets the current stored set rather than a
    /// cached array.
    /// </summary>
    internal IBMMessageQueue[] Queues => orm.Fetch(false, false);

    public IBMMQSettings()
    {
        EntityName = "IBM MQ Settings";
    }

    [DataMember]
    [PropertyClassification(0, "Default Host Name", new string[] { SECTION_SETTINGS })]
    public string Host
    {
        get
        {
            return host;
        }
        set
        {
            host = value;
            OnPropertyChanged("Host");
        }
    }

    [DataMember]
    [PropertyClassification(10, "Default Port", new string[] { SECTION_SETTINGS })]
    public int? Port
    {
        get
        {
            return port;
        }
        set
        {
            port = value;
            OnPropertyChanged("Port");
        }
    }

    [DataMember]
    [PropertyClassification(20, "Default Queue Manager", new string[] { SECTION_SETTINGS })]
    public string QueueManager
    {
        get
        {
            return queueManager;
        }
        set
        {
            queueManager = value;
            OnPropertyChanged("QueueManager");
        }
    }

    [DataMember]
    [PropertyClassification(30, "Default Channel", new string[] { SECTION_SETTINGS })]
    public string Channel
    {
        get
        {
            return channel;
        }
        set
        {
            channel = value;
            OnPropertyChanged("Channel");
        }
    }

    [DataMember]
    [PropertyClassification(40, "Default User Name", new string[] { SECTION_SETTINGS })]
    public string UserName
    {
        get
        {
            return username;
        }
        set
        {
            username = value;
            OnPropertyChanged("UserName");
        }
    }

    [DataMember]
    [PropertyClassification(50, "Default Password", new string[] { SECTION_SETTINGS })]
    [ExcludeInDescription]
    [PasswordText]
    public string Password
    {
        get
        {
            return password;
        }
        set
        {
            password = value;
            OnPropertyChanged("Password");
        }
    }

    protected void OnPropertyChanged([CallerMemberName] string propertyName = null)
    {
        PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
    }

    public event PropertyChangedEventHandler PropertyChanged;

    /// <summary>
    /// The registrations come before the sync, so the actions and export lookup are available even
    /// when connecting the queues fails.
    /// </summary>
    public void Initialize()
    {
        var addQueueAction = new AddEntityAction(typeof(IBMMessageQueue), "Add IBM Message Queue", "Add IBM Message Queue", "Add IBM Message Queue")
        {
            DisplayType = ActionDisplayType.Primary
        };
        MessageQueueFolderBehavior.RegisterMessageQueueCreateAction(addQueueAction);
        MessageQueueFolderBehavior.RegisterMessageQueueControlAction(new SimpleAction("Resync Queues", "Control", SyncQueues), "IBM MQ");
        MessageQueueFolderBehavior.RegisterMessageQueueControlAction(new SimpleAction("Start Queues", "Control", StartQueues), "IBM MQ");
        MessageQueueFolderBehavior.RegisterMessageQueueControlAction(new SimpleAction("Stop Queues", "Control", StopQueues), "IBM MQ");
        MessageQueueFolderBehavior.RegisterMessageQueueControlAction(new SimpleAction("Test Queues", "Control", TestQueues), "IBM MQ");
        MessageQueueFlowRegistration.RegisterMessageQueueExport(FindIBMMQ);
        // Startup errors are only logged, so a broken queue configuration does not stop the module
        // from loading.
        try
        {
            var settings = ModuleSettingsAccessor<IBMMQSettings>.GetSettings();
            SyncQueues(settings.Queues, true);
        }
        catch (Exception e)
        {
            log.Error(e, "Could not initialize IBM message queues. Messaging may not be functional currently.");
        }
    }

    /// <summary>
    /// Returns the first queue entity whose display_name equals the name exactly, or null when none
    /// matches.
    /// </summary>
    internal IORMEntity FindIBMMQ(string name)
    {
        return orm
            .Fetch(
                new WhereCondition[] { new FieldWhereCondition("display_name", QueryMatchType.Equals, name) },
                false,
                false
            )
            .FirstOrDefault();
    }
    
    /// <summary>
    /// Returns the actions only if the caller can administrate the settings folder, holds the
    /// portal administrator right, or is an administrator; anyone else gets an empty array and sees
    /// no actions.
    /// </summary>
    public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
    {
        var account = userContext.GetAccount();
        var permission = FolderService.Instance.GetAccountEffectivePermission(new SystemUserContext(), EntityFolderID, account.AccountID);
        if ((permission & FolderPermission.CanAdministrate) == FolderPermission.CanAdministrate || account.GetUserRights<PortalAdministratorModuleRight>() != null || account.IsAdministrator())
        {
            return new BaseActionType[]
                {
                    new EditEntityAction(this.GetType(), "Edit", null) { IsDefaultGridAction = true },
                    new SimpleAction("Resync Queues", "Manage", SyncQueues),
                    new SimpleAction("Test Queues", "Manage", TestQueues),
                    new SimpleAction("Stop Queues", "Control", StopQueues),
                    new SimpleAction("Start Queues", "Control", StartQueues),
                };
        }
        return new BaseActionType[] { };
    }

    /// <summary>
    /// A non-full sync restarts only queues that are already registered with the messaging service
    /// and creates none.
    /// </summary>
    private void StartQueues()
    {
        SyncQueues(Queues, false);
    }

    /// <summary>
    /// Stops every stored queue entity, whatever list a caller of SyncQueues passed.
    /// </summary>
    private void StopQueues()
    {
        foreach (IBMMessageQueue queue in Queues)
        {
            queue.StopQueue();
        }
    }

    public void SyncQueues()
    {
        SyncQueues(Queues, true);
    }

    /// <summary>
    /// The report is returned by throwing BusinessRuleException, so this action always ends with
    /// that exception, even on success. Queues not registered with the messaging service are left
    /// out of the report.
    /// </summary>
    public void TestQueues()
    {
        var queues = ModuleSettingsAccessor<IBMMQSettings>.GetSettings().Queues;
        StringBuilder results = new StringBuilder();
        if (queues.Length == 0)
        {
            results.Append("No message queues configured.");
        }
        else
        {
            foreach (IBMMessageQueue queue in queues)
            {
                // Lookup is by full queue name, the same key SyncQueues uses to register and
                // remove queues.
                var foundQueue = MessagingService.GetQueueByName(queue.GetFullQueueName());
                if (foundQueue != null)
                {
                    var messageCount = foundQueue.MessageCount;
                    results.AppendLine($"{queue.GetFullQueueName()} has {messageCount} messages.");
                }
            }
        }
        throw new BusinessRuleException(results.ToString());
    }
    /// <summary>
    /// With fullRestart true, each queue is unregistered and then re-added as a new implementation
    /// and started. With false, only existing registrations are restarted.
    /// </summary>
    public void SyncQueues(IBMMessageQueue[] queues, bool fullRestart)
    {
        log.Warn("Stopping all queues before restarting.");
        // Stopping happens before the empty check, so an empty or null list still stops all stored
        // queues and then returns without restarting anything.
        StopQueues();
        var wasFailure = false;
        if (queues == null || queues.Length == 0)
        {
            return;
        }
        // Every old registration is removed before any new one is added, so two entries with the
        // same full name are never registered at once.
        if (fullRestart)
        {
            log.Warn("Unregistering queues from messaging service.");
            foreach (IBMMessageQueue queue in queues)
            {
                //cleanup existing queues
                if (MessagingService.GetQueueByName(queue.GetFullQueueName()) != null)
                {
                    try
                    {
                        MessagingService.RemoveQueue(queue.GetFullQueueName());
                    }
                    catch (Exception e)
                    {
                        log.Error(e, $"Failure Removing Queue or Stopping Queue");
                    }
                }
            }
        }

        log.Warn("Restarting queues");
        foreach (IBMMessageQueue queueToAdd in queues)
        {
            // Each queue has its own try block. If one queue of three fails to start, the other
            // two are still added and started and wasFailure becomes true.
            if (fullRestart)
            {
                try
                {
                    var queueImpl = new IBMMessageQueueImpl(queueToAdd);
                    MessagingService.AddQueue(queueImpl);
                    queueImpl.Start();
                }
                catch (Exception e)
                {
                    log.Error(e, "Failure starting queue.");
                    wasFailure = true;
                }
            }
            else
            {
                // A queue that is not registered under its full name is skipped without error.
                try
                {
                    var queue = MessagingService.GetQueueByName(queueToAdd.GetFullQueueName());
                    if (queue != null)
                    {
                        ((queue as IBMMessageQueueImpl)!).Restart();
                    }
                }
                catch (Exception e)
                {
                    log.Error(e, "Failure restarting queue.");
                    wasFailure = true;
                }
            }
        }

        // Runs after every queue has been processed, even if some failed, so the handlers are
        // reinitialized with whatever queues are now running.
        new StartupMessageHandlers().Initialize();
        // The failure is raised only after all queues and handlers are done, as one summary
        // message pointing to the logs.
        if (wasFailure)
        {
            throw new BusinessRuleException("Some queues could not connect or failed.  Please check logs for more information.");
        }
    }

    /// <summary>
    /// Static, so the same logger is shared by all instances and by the static settings lookup in
    /// Initialize.
    /// </summary>
    private static Log log = new Log("IBM MQ Settings");
}
