/*
 * Starts designer flows when hosting instance lifecycle events occur. The two typed Run overloads
 * reject null, skip prototype instances with a warning, and wrap the instance or server instance
 * in one named DataPair before calling the core Run. The core Run maps the event to a flow
 * behavior class. It then starts each flow in the "HOSTING EVENTS FOLDER" whose stored behavior
 * type matches that class's full name, catching and logging any error so the caller is not
 * interrupted. OnUserAssignedToInstance does not use the folder: it starts one fixed flow ID, and
 * only if that flow's registration exists.
 */
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Services.ServerManagement;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using System;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.ServerManagement
{
    public static class HostingEventLauncher
    {
        private static Log log = new Log(typeof(HostingEventLauncher));
        /// <summary>
        /// Registration ID of the single flow that OnUserAssignedToInstance starts.
        /// </summary>
        private const String USER_ASSIGNED_TO_INSTANCE_FLOWID = "23ad6cfc-c99d-11e5-9c1b-002713cdf0f6";

        /// <summary>
        /// Every started flow receives the same data array, whose single pair was built by one of
        /// the typed overloads.
        /// </summary>
        internal static void Run(HostingEventType eventType, DataPair[] data)
        {
            try {
                Type behaviorType = null;
                switch (eventType) {
                    case HostingEventType.InstanceBeforeCreated:
                        behaviorType = typeof(InstanceBeforeCreatedFlowBehavior);
                        break;
                    case HostingEventType.InstanceAfterCreated:
                        behaviorType = typeof(InstanceAfterCreatedFlowBehavior);
                        break;
                    case HostingEventType.InstanceBeforeStarted:
                        behaviorType = typeof(InstanceBeforeStartedFlowBehavior);
                        break;
                    case HostingEventType.InstanceAfterStarted:
                        behaviorType = typeof(InstanceAfterStartedFlowBehavior);
                        break;
                    case HostingEventType.InstanceBeforeStopped:
                        behaviorType = typeof(InstanceBeforeStoppedFlowBehavior);
                        break;
                    case HostingEventType.InstanceAfterStopped:
                        behaviorType = typeof(InstanceAfterStoppedFlowBehavior);
                        break;
                    case HostingEventType.InstanceBeforeDeleted:
                        behaviorType = typeof(InstanceBeforeDeletedFlowBehavior);
                        break;
                    case HostingEventType.InstanceAfterDeleted:
                        behaviorType = typeof(InstanceAfterDeletedFlowBehavior);
                        break;
                    case HostingEventType.InstanceBeforeMoved:
                        behaviorType = typeof(InstanceBeforeMovedFlowBehavior);
                        break;
                    case HostingEventType.InstanceAfterMoved:
                        behaviorType = typeof(InstanceAfterMovedFlowBehavior);
                        break;
                    // This throw is caught by the catch below, so an unknown event type starts no
                    // flows and ends as a logged warning rather than reaching the caller.
                    default:
                        throw new LoggedException("Unknown event type encountered - " + eventType.ToString());
                }

                
                // Keeps only flow registrations whose BehaviorType string equals the chosen
                // class's full name, for example
                // "TorveNor.ServiceLayer.Services.ServerManagement.InstanceAfterStoppedFlowBehavior".
                // The catch sits outside the loop, so if one start throws, the remaining flows for
                // this event are not started.
                foreach (ElementRegistration config in ConfigurationStorageService.Instance.GetByFolderID(UserContextHolder.GetCurrent(), "HOSTING EVENTS FOLDER").Where(f => f.ElementAttribute.Contains(ElementType.Flow) && f.BehaviorType == behaviorType.FullName).ToArray())
                {
                    FlowEngine.Start(config.ComponentRegistrationId, data);
                }
            } catch (Exception ex) {
                // All exceptions end here as warnings, so a failing event flow never fails the
                // hosting operation that raised it.
                log.Warn(ex, "Error while executing hosting event '" + eventType.ToString() + "'");
            }
        }

        /// <summary>
        /// Runs InstanceBeforeCreated,InstanceAfterCreated,InstanceBeforeDeleted, InstanceAfterDeleted events
        /// </summary>
        internal static void Run(HostingEventType eventType, InstanceData instance)
        {
            // This check sits outside the core Run's try, so the exception does reach the caller.
            if (instance == null)
            {
                throw new ArgumentNullException("instance");
            }

            // Prototype instances trigger no flows; only a warning is logged.
            if (instance.IsPrototype())
            {
                log.Warn("Hosting events can not be processed for prototype instance");
            }
            else
            {
                Run(eventType, PackInstanceToData(instance));
            }
        }

      

        /// <summary>
        /// Runs InstanceBeforeStarted, InstanceAfterStarted, InstanceBeforeStopped, InstanceAfterStopped events
        /// </summary>
        internal static void Run(HostingEventType eventType, ServerInstance serverInstance)
        {
            if (serverInstance == null)
            {
                throw new ArgumentNullException("serverInstance");
            }

            // Prototype status is read from the wrapped InstanceData, the same rule the
            // InstanceData overload applies.
            if (serverInstance.InstanceData.IsPrototype())
            {
                log.Warn("Hosting events can not be processed for prototype instance");
            }
            else
            {
                Run(eventType, PackServerInstanceToData(serverInstance));
            }
        }
        /// <summary>
        /// The flow starts only if its registration exists. Unlike Run, this method catches
        /// nothing, so errors from starting the flow reach the caller.
        /// </summary>
        internal static void OnUserAssignedToInstance(Account account, InstanceData instanceData)
        {
            if (ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), USER_ASSIGNED_TO_INSTANCE_FLOWID, false) != null)
            {
                FlowExecutionService.Instance.StartFlowWithData(UserContextHolder.GetCurrent(), USER_ASSIGNED_TO_INSTANCE_FLOWID, new DataPair[] {
                    new DataPair("instanceId", instanceData.EntityId),
                    new DataPair("assignedInstanceName", instanceData.InstanceName),
                    new DataPair("userEmail", account.EmailAddress)
                });
            }
        }

        /// <summary>
        /// Each started flow receives the instance under the key "instance".
        /// </summary>
        private static DataPair[] PackInstanceToData(InstanceData instance)
        {
            return new DataPair[]
            {
                new DataPair("instance", instance)
            };
        }

        /// <summary>
        /// Each started flow receives the server instance under the key "serverInstance".
        /// </summary>
        private static DataPair[] PackServerInstanceToData(ServerInstance serverInstance)
        {
            return new DataPair[]
            {
                new DataPair("serverInstance", serverInstance)
            };
        }
    }
}
