/*
 * Keeps an undo list and a redo stack of serialized snapshots for one edited object, identified by
 * id. AddRollbackPoint allows at most one snapshot per ten seconds unless forced. It serializes on
 * a queued background job, which also writes the newest snapshot to the shared stored-session
 * store. RollbackToPoint and RollForwardToPoint both go through MoveCurrentRollbackPoint. Each
 * step there saves the current object into the opposite collection, deserializes the chosen
 * snapshot and moves event hooks from the old object to the new one. The background job and the
 * move lock the same object.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.ConfigurationStorage.Attributes;
using static TorveNor.Design.ConfigurationStorage.DataGraph;
using System.Diagnostics;
using CyroTec.Data.DataStore;
using TorveNor.Utilities;
using static TorveNor.ServiceLayer.Settings;
using TorveNor.Utilities.FrameworkUnitTests;

namespace TorveNor.Design.Flow.Service
{
    public class RollbackHandler<T> where T: class
    {
        private string id;
        /// <summary>
        /// Static, so all handlers of the same T share one logger.
        /// </summary>
        static Log log = new Log("RollbackHandler");
        public RollbackHandler(string id)
        {
            this.id = id;
        }

        
        /// <summary>
        /// Oldest point first, capped at 30 entries each time a point is added.
        /// </summary>
        private readonly List<RollbackPoint> rollbackPoints = new List<RollbackPoint>();
        private const string ROLLBACK_POINT_NAME = "Rollback";
        /// <summary>
        /// Replaced rather than cleared when a tracked edit arrives, so a stack obtained earlier
        /// from RollForwardPoints still holds the discarded points.
        /// </summary>
        private Stack<RollbackPoint> rollForwardPoints = new Stack<RollbackPoint>();
        /// <summary>
        /// Starts at MinValue so the first AddRollbackPoint is never skipped.
        /// </summary>
        private DateTime lastRollbackPoint = DateTime.MinValue;
        /// <summary>
        /// Name of the snapshot most recently restored. It labels the snapshot of the current state
        /// saved during a move, and is emptied when a tracked edit discards redo.
        /// </summary>
        private string lastRollbackPointName = string.Empty;

        private readonly object syncRoot = new object();
        

        public List<RollbackPoint> RollbackPoints => this.rollbackPoints;
        public Stack<RollbackPoint> RollForwardPoints => this.rollForwardPoints;

        public object LastEditObject { get; set; }


        public void AddRollbackPoint(IDesignerEditService<T> service, T flow, string eventName, bool forceRollback = false, bool trackForUndo = true)
        {
            if (UnitTestController.IsRunningTest) 
            {
                return; // Data Store is not initialized without some mocking...
            }
            // Untracked points are throttled as well. Example: a point added at t = 0 s makes any
            // unforced call before t = 10 s return without taking a snapshot.
            if(!forceRollback && this.lastRollbackPoint.AddSeconds(10) > DateUtilities.Now())
            {
                log.Debug($"Service: {service?.GetType().Name}. AddRollbackPoint (skipped). EventName: {eventName}, ForceRollback: {forceRollback}");
                return;
            }
            log.Debug($"Service: {service?.GetType().Name}. AddRollbackPoint. EventName: {eventName}, ForceRollback: {forceRollback}");

            // Set when the job is queued, not when it runs, so calls made during serialization are
            // throttled too.
            lastRollbackPoint = DateUtilities.Now();

            // serializing takes a while on big flows, so we do it on a separate thread
            var queue = this.rollbackPoints;
            // The live object is captured, not a copy, so the snapshot reflects its state when the
            // job runs rather than when this method was called.
            var entity = flow;
            ThreadJobService.AddToQueue(DateUtilities.Now().AddMilliseconds(10), 
                new DefaultThreadJob(() =>
                {
                    lock (syncRoot)
                    {
                        // A new edit discards all redo points. A point not tracked for undo
                        // only refreshes the stored session and leaves undo and redo as they are.
                        if (trackForUndo)
                        {
                            this.rollForwardPoints = new Stack<RollbackPoint>();
                            this.lastRollbackPointName = string.Empty;
                        }
                        var point = new RollbackPoint
                        {
                            EventName = eventName,
                            When = DateUtilities.Now(),
                            FlowData = WritableHelper.Write(entity)
                        };
                        try
                        {
                            // When the store is unavailable, only the in-memory list is updated.
                            // Each write replaces the stored data under this id and sets a Deleted
                            // state one day ahead.
                            if (RollbackStoredSessions.StoredSessions != null)
                            {
                                RollbackStoredSessions.StoredSessions.Store(this.id, point.FlowData, false);
                                RollbackStoredSessions.StoredSessions.SetFutureStorageState(this.id, StorageState.Deleted, DateUtilities.FastNow().AddDays(1), false);
                                log.Debug($"Service: {service?.GetType().Name}.  Rollback point \"{eventName}\" was added.");
                            }
                        }
                        catch (Exception e)
                        {
                            // Storage failures are only logged and do not stop the point from
                            // being added to the undo list.
                            log.Exception(e);
                        }
                        if (!trackForUndo)
                        {
                            return;
                        }
                        queue.Add(point);

                        // Trims from the front: with 31 points, the oldest is dropped and points 2
                        // to 31 remain.
                        while (queue.Count > 30)
                        {
                            queue.RemoveAt(0);
                        }
                    }
                }
                )
                , this.id);
        }

        public T RollbackToPoint(IDesignerEditService<T> service, T flow, string pointOfTime)
        {
            log.Debug($"Service: {service?.GetType().Name}. RollbackToPoint. PointOfTime: {pointOfTime}");
            return this.MoveCurrentRollbackPoint(service, pointOfTime, () =>
            {
                // With nothing to undo, the reader returns no point and the rollback returns null.
                if (rollbackPoints.Count == 0)
                {
                    return (null, false);
                }

                var result = rollbackPoints[rollbackPoints.Count - 1];
                // The last point is kept as the base state. Undoing with only one point left
                // restores it again without removing it.
                if(rollbackPoints.Count > 1) // must leave at least one item on the list..
                    rollbackPoints.RemoveAt(rollbackPoints.Count - 1);
                // False only when a single point remains and it was the last one restored, so
                // repeated undo at the bottom does not push another snapshot onto the redo stack.
                // Example: [A, B, C] removes C, leaving two points, so the result is true.
                var hasPrevious = rollbackPoints.Count != 1 || lastRollbackPointName != result.EventName;

                return (result, hasPrevious);
            }, point =>
            {
                rollForwardPoints.Push(point);
            }, flow);
        }

        public T RollForwardToPoint(IDesignerEditService<T> service, T flow, string pointOfTime)
        {
            log.Debug($"Service: {service?.GetType().Name}. RollForwardToPoint. PointOfTime: {pointOfTime}");
            return this.MoveCurrentRollbackPoint(service, pointOfTime, () =>
            {
                if (rollForwardPoints.Count == 0)
                {
                    return (null, false);
                }

                // Redo always reports more, so the current state is saved to the undo list before
                // each redo step.
                return (rollForwardPoints.Pop(), true);
            }, point =>
            {
                // Skips adding the saved state when the undo list holds only the base point with
                // the same name, which would duplicate it.
                if(rollbackPoints.Count == 1 && rollbackPoints[0].EventName == point.EventName)
                {
                    return;
                }
                rollbackPoints.Add(point);
            }, flow);
        }

        private T MoveCurrentRollbackPoint(
            IDesignerEditService<T> service,
            string pointOfTime,
            Func<(RollbackPoint, bool)> reader,
            Action<RollbackPoint> writer,
            T objectToStore)
        {
            lock (syncRoot)
            {
                T result = null;
                // Loops so that pointOfTime can skip over several points. Each point passed is
                // still moved across until one whose ToString matches is restored. A blank
                // pointOfTime restores the first point read. No match, once the reader reports no
                // more, returns null.
                while (result == null)
                {
                    var (currentPoint, hasMoreLoop) = reader();
                    if (currentPoint == null)
                    {
                        break;
                    }

                    if (hasMoreLoop)
                    {
                        var storePoint = new RollbackPoint
                        {
                            When = DateUtilities.FastNow(),
                            EventName = string.IsNullOrWhiteSpace(this.lastRollbackPointName) ? ROLLBACK_POINT_NAME : this.lastRollbackPointName,
                            FlowData = WritableHelper.Write(objectToStore)
                        };

                        this.lastRollbackPointName = currentPoint.EventName;
                        writer(storePoint);
                    }

                    if (string.IsNullOrWhiteSpace(pointOfTime) || currentPoint.ToString() == pointOfTime)
                    {
                        var deserialized = WritableHelper.Read<T>(currentPoint.FlowData, ReferenceUpdatePolicy.NoUpdate);
                        // Hooks move from the replaced object to the restored copy, so the service
                        // stops listening to the old object and listens to the new one.
                        service.UnhookAllEvents(objectToStore);
                        service.HookAllEvents(deserialized);
                        result = deserialized;
                    }
                    else if (!hasMoreLoop)
                    {
                        break;
                    }
                }

                // The restored object takes the current object's Source, so undo and redo leave
                // Source unchanged.
                if (result is Flow flowResult && objectToStore is Flow objectToStoreFlow)
                {
                    flowResult.Source = objectToStoreFlow.Source;
                }

                if (result is Rule ruleResult && objectToStore is Rule objectToStoreRule)
                {
                    ruleResult.Source = objectToStoreRule.Source;
                }

                return result;
            }
        }
    }
}
