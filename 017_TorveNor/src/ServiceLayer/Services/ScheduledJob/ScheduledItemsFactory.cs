/*
 * Registry that finds public IScheduledItem types by reflection and creates them by short type
 * name. Ordinary scheduled items and event handlers, the AbstractEventScheduledItem subclasses,
 * are kept in two separate maps, each built on first access by instantiating every found type once
 * to read its ShortTypeName and IsHidden. The two Create methods look a name up in the matching
 * map and return a new instance per call, throwing on empty, unknown or hidden names.
 */
using TorveNor.ServiceLayer.Services.Portal;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Xml;
using TorveNor.ServiceLayer.Services.Events;
using System;
using System.Collections.Generic;
using System.Reflection;

namespace TorveNor.ServiceLayer.Services.ScheduledJob
{
    public class ScheduledItemsFactory
    {
        /// <summary>
        /// Keyed by ShortTypeName; hidden items are left out, so they cannot be created by name.
        /// </summary>
        private static Dictionary<string, Type> _scheduledItems;
        private static Dictionary<string, Type> _eventHandlers;

        public static Dictionary<string, Type> ScheduledItems
        {
            get
            {
                if (_scheduledItems == null)
                {
                    // Built once on first read and reused afterwards.
                    LoadScheduledItems();
                }
                return _scheduledItems;
            }
        }

        public static Dictionary<string, Type> EventHandlers
        {
            get
            {
                if (_eventHandlers == null)
                {
                    LoadEventHandlers();
                }
                return _eventHandlers;
            }
        }


        private static void LoadScheduledItems()
        {
            _scheduledItems = new Dictionary<string, Type>();

            Type[] scheduledItems = TorveNor.Utilities.TypeUtilities.FindAllPublicTypes(typeof(IScheduledItem));

            foreach (Type scheduledItemType in scheduledItems)
            {

                // Event handler types are skipped here so they appear only in EventHandlers.
                if (typeof(AbstractEventScheduledItem).IsAssignableFrom(scheduledItemType))
                    continue;

                // Each found type needs a public parameterless constructor, or Activator throws
                // and the load stops.
                object scheduledItem = Activator.CreateInstance(scheduledItemType);

                if (!(scheduledItem is IScheduledItem))
                {
                    throw new LoggedException(String.Format("IScheduleItem of type '{0}' could not be instantiated", scheduledItemType.FullName));
                }

                if (!((IScheduledItem)scheduledItem).IsHidden)
                    _scheduledItems.Add(((IScheduledItem)scheduledItem).ShortTypeName, scheduledItemType);
            }

        }

        private static void LoadEventHandlers()
        {
            _eventHandlers = new Dictionary<string, Type>();

            // Picks up exactly the AbstractEventScheduledItem types that LoadScheduledItems
            // skipped.
            Type[] scheduledItems = TorveNor.Utilities.TypeUtilities.FindAllPublicTypes(typeof(AbstractEventScheduledItem));

            foreach (Type scheduledItemType in scheduledItems)
            {

                object scheduledItem = Activator.CreateInstance(scheduledItemType);

                if (!(scheduledItem is IScheduledItem))
                {
                    throw new LoggedException(String.Format("IScheduleItem of type '{0}' could not be instantiated", scheduledItemType.FullName));
                }

                if (!((IScheduledItem)scheduledItem).IsHidden)
                    _eventHandlers.Add(((IScheduledItem)scheduledItem).ShortTypeName, scheduledItemType);
            }

        }

        
        internal static IScheduledItem CreateScheduledItem(string shortTypeName)
        {
            // Null and empty names are both rejected with ArgumentNullException.
            if (String.IsNullOrEmpty(shortTypeName))
            {
                throw new ArgumentNullException("shortTypeName");
            }

            // Names not registered, including hidden items, throw LoggedException.
            if (!ScheduledItemsFactory.ScheduledItems.ContainsKey(shortTypeName))
            {
                throw new LoggedException("Schedule job not found with name: " + shortTypeName);
            }

            Type type = ScheduledItemsFactory.ScheduledItems[shortTypeName];

            // A fresh instance per call; the instances made during loading are not kept.
            object scheduledItem = Activator.CreateInstance(type);

            if (!(scheduledItem is IScheduledItem))
            {
                throw new LoggedException(String.Format("IScheduleItem of type '{0}' could not be instantiated", type.FullName));
            }

            return (IScheduledItem)scheduledItem;
        }

        /// <summary>
        /// Same lookup as CreateScheduledItem, but against EventHandlers and checked as
        /// AbstractEventScheduledItem.
        /// </summary>
        internal static AbstractEventScheduledItem CreateEventHandler(string shortTypeName)
        {
            if (String.IsNullOrEmpty(shortTypeName))
            {
                throw new ArgumentNullException("shortTypeName");
            }

            if (!ScheduledItemsFactory.EventHandlers.ContainsKey(shortTypeName))
            {
                throw new LoggedException("Event handler not found with name: " + shortTypeName);
            }

            Type type = ScheduledItemsFactory.EventHandlers[shortTypeName];

            object scheduledItem = Activator.CreateInstance(type);

            if (!(scheduledItem is AbstractEventScheduledItem))
            {
                throw new LoggedException(String.Format("IScheduleItem of type '{0}' could not be instantiated", type.FullName));
            }

            return (AbstractEventScheduledItem)scheduledItem;
        }

    }
}
