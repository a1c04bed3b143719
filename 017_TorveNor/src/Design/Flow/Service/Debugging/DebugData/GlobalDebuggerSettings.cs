/*
 * Persists the global debugger's options as a mapped settings entity: a list of ignored root
 * entity ids, a grouping style, and a session cache timeout that defaults to five minutes. Static
 * helpers read the current instance through the module settings accessor and change the ignore
 * list by storing the updated instance. Saving through the edit action refreshes the root debug
 * entity's cache timeouts and sends clients a state event with the new values.
 */
using TorveNor.Data.ORMapper;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ClientEvents;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    [ORMEntity]
    public class GlobalDebuggerSettings : AbstractModuleSettings, IInitializable
    {
        /// <summary>
        /// The ids are stored as one pipe-separated string, which the IgnoredRootEntities property
        /// splits and joins.
        /// </summary>
        [ORMField] string ignoredRootEntities;
        [ORMField] GlobalDebugGroupingStyle groupingStyle;
        [ORMField] TimeSpan cachingTimeout = TimeSpan.FromMinutes(5);

        public GlobalDebuggerSettings()
        {
            this.EntityName = "Global Debugger Settings";
        }

        public void Initialize()
        {
            // Reads the settings through the accessor during initialization and discards the
            // returned value.
            ModuleSettingsAccessor<GlobalDebuggerSettings>.GetSettings();
        }

        [DataContract]
        private sealed class SettingsEditAction : EditEntityAction
        {
            public SettingsEditAction()
                : base(typeof(GlobalDebuggerSettings), "Edit", "Edits the global debugger settings.")
            {
                this.MinEditorHeight = 400;
                this.MinEditorWidth = 400;
                this.IsDefaultGridAction = true;
            }

            protected override void OnEditComplete(Design.Properties.IContextProvider sender, Design.Properties.ContextProviderEditCompleteEventArgs args)
            {
                base.OnEditComplete(sender, args);

                // A canceled edit leaves the settings unchanged, so nothing is refreshed or sent.
                if (args.Result == EditCompleteType.Canceled)
                    return;

                GlobalDebugEntity.Instance.SettingsChanged();

                ClientEventsService.SendEvent(GlobalDebugEntity.GLOBAL_DEBUG_ENTITY_ID, new GlobalDebuggerStateEvent()
                {
                    CacheTimeout = (int)Math.Round(GlobalDebuggerSettings.Settings.cachingTimeout.TotalSeconds),
                    GroupingStyle = GlobalDebuggerSettings.Settings.groupingStyle,
                });
            }
        }

        [PropertyClassification(10, "Ignored Root Entities", "Global Debugger")]
        public string[] IgnoredRootEntities
        {
            // A null or empty stored string splits into one empty-string element, not an empty
            // array. For example, "a|b" gives ["a", "b"] and "" gives [""].
            get => (this.ignoredRootEntities ?? string.Empty).Split('|');
            // A null value is stored as an empty string.
            set => this.ignoredRootEntities = string.Join("|", value ?? new string[0]);
        }

        [PropertyClassification(10, "Grouping Style", "Global Debugger")]
        public GlobalDebugGroupingStyle GroupingStyle
        {
            get => this.groupingStyle;
            set => this.groupingStyle = value;
        }

        [PropertyClassification(10, "Session Cache Expire", "Global Debugger")]
        public TimeSpan CachingTimeout
        {
            get => this.cachingTimeout;
            set => this.cachingTimeout = value;
        }

        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            // The base actions come first, or none if the base returns null, followed by the edit
            // action.
            var actionsList = new List<BaseActionType>(
                base.GetActions(userContext, types) ?? new BaseActionType[0])
            {
                new SettingsEditAction()
            };
            return actionsList.ToArray();
        }

        public static GlobalDebuggerSettings Settings
        {
            get
            {
                return ModuleSettingsAccessor<GlobalDebuggerSettings>.GetSettings();
            }
        }

        public static bool IsEntityIgnored(string entityId)
        {
            // Uses an exact, case-sensitive match against the split ids. A null settings instance
            // counts as ignoring nothing.
            return (Settings?.IgnoredRootEntities ?? new string[0]).Contains(entityId);
        }

        public static void IgnoreEntity(string entityId)
        {
            // Returning early keeps duplicate ids out of the list and skips an unneeded store.
            if (IsEntityIgnored(entityId))
                return;

            var settings = Settings;
            // Appends the id to the current list and stores it. When the stored string is empty,
            // the leading empty element survives, so "" becomes "|id".
            settings.IgnoredRootEntities = (settings.IgnoredRootEntities ?? new string[0]).Concat(new[] { entityId }).ToArray();
            settings.Store();
        }
        public static void UnIgnoreEntity(string entityId)
        {
            if (!IsEntityIgnored(entityId))
                return;

            var settings = Settings;
            // Removes every occurrence of the id before storing.
            settings.IgnoredRootEntities = (settings.IgnoredRootEntities ?? new string[0]).Where(id => id != entityId).ToArray();
            settings.Store();
        }

        /// <summary>
        /// Falls back to no grouping when the settings are null.
        /// </summary>
        public static GlobalDebugGroupingStyle EntityGroupingStyle => Settings?.GroupingStyle ?? GlobalDebugGroupingStyle.NoGrouping;
    }
}
