using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using TorveNor;
using TorveNor.ServiceLayer.Services.Translation;
using TorveNor.SL;
using TorveNor.Utilities.Messaging;
using NorbeTix.UI.Core;
using NorbeTix.UI.Logging;

namespace NorbeTix.UI
{
    /// <summary>
    /// Class that helps give/retrieve up-to-date help messages for the stage
    /// </summary>
    public static class HelpSystemHelper 
    {     
        public const string HELP_NOTIFICATION_BUS = "Help Notification Bus";
        
        /// <summary>
        /// Server-side event id that ClientEventsHandler routes onto the help bus; it has to match
        /// the id the server raises help events with.
        /// </summary>
        private const string HELP_EVENT_ID = "CD59EA1A-7E04-4F79-A3CF-A65C73D85665";
        private static Log log = SilverLog.CreateLog("HelpSystemHelper"); 
        /// <summary>
        /// A null value means the key is known but its text has not been fetched yet; an empty
        /// string means a fetch is pending or nothing came back.
        /// </summary>
        private static readonly Dictionary<string, string> helpMessages = new Dictionary<string, string>();
        private static string listenerId;

        /// <summary>
        /// Must run off the UI thread because it makes a blocking service call to load every known
        /// key.
        /// </summary>
        public static void Initialize()
        {        
            if (SilverDispatcher.IsOnUIThread)
                throw new InvalidOperationException("This method cannot be called on the UI thread."); 
            //Load help messages
            var msgs = SilverServices.TranslationService.GetAllHelpMessages(SilverServices.Context);
            // Keys are loaded with null values so the text is fetched lazily on first
            // GetHelpMessage.
            if (msgs != null && msgs.Length > 0) // Load all help keys that already exist
            {                
                foreach (var key in msgs)
                {                    
                    if (!helpMessages.ContainsKey(key))
                        helpMessages.Add(key, null);
                }
            }      
            // Register event and notification bus listener 
            // Register this UI layer for event subscription
            if (string.IsNullOrEmpty(listenerId))  
            {
                listenerId = NotificationBusRepository.
                GetBus(HELP_NOTIFICATION_BUS).
                AddListener<HelpEvent>(ServerMessageListener, MessageThreadOption.UIThread);    
                if (SilverServices.Context != null)
                {
                    ClientEventsHandler.Register(HELP_EVENT_ID, HELP_NOTIFICATION_BUS);
                }
            }
        }     

        private static void ServerMessageListener(HelpEvent message)
        {
            switch (message.EventType)
            {
                case HelpEventType.Added:
                    AddedHelpMessage(message.Key); // for in case this is a different UI layer from the one that added it.
                    break;
                case HelpEventType.Changed:
                    ChangedHelpMessage(message.Key);
                    break;
                case HelpEventType.Removed:
                    RemovedHelpMessage(message.Key);
                    break;
            }
        }

        private static void RemovedHelpMessage(string key)
        {
            if (helpMessages.ContainsKey(key))
                helpMessages.Remove(key); 
        }

        private static void AddedHelpMessage(string key)
        {
            if (!helpMessages.ContainsKey(key))
            {
                helpMessages.Add(key, null);   
                SetHelpMessage(key); 
            }         
        }

        private static void ChangedHelpMessage(string key)
        {
            if (!helpMessages.ContainsKey(key))
                helpMessages.Add(key, null);
            // Runs even for a key already holding text, so the cached value is always replaced
            // with the server's current one.
            SetHelpMessage(key); // this will invalidate the cache and repopulate with the latest translation and send notification
        } 

        /// <summary>
        /// Get HTML with the given help message key
        /// </summary>
        /// <param name="key">Key for help content you want to retreive</param>
        public static string GetHelpMessage(string key)
        {
            if (string.IsNullOrWhiteSpace(key))
                return string.Empty;

            if (helpMessages.ContainsKey(key))
            {
                // The empty string is stored before the fetch so later calls during the fetch
                // return empty instead of starting another request.
                if(null == helpMessages[key])
                {
                    helpMessages[key] = string.Empty;
                    SetHelpMessage(key); //Get re-translated message and send notification
                }

                return  helpMessages[key];
            }
            return string.Empty;
        }  
      
        /// <summary>
        /// Ensures that a help content key exists else it will be added the next time
        /// the server is called to help the help system this will happen by it's self 
        /// without having to call this method.
        /// </summary>
        /// <param name="key">Key to check for existance</param>
        public static void EnsureHelpMessageKeyExists(string key)
        {         
            if (helpMessages.ContainsKey(key))
                return;
            AddHelpMessageKey(key);
        }

        private static void AddHelpMessageKey(string key)
        {
            log.LogDebug(typeof(HelpSystemHelper), "adding new help message with key: {0}", key);
            if (!helpMessages.ContainsKey(key))
                helpMessages.Add(key, string.Empty);
            // On the UI thread the service call is pushed to a background thread so the UI does
            // not block.
            if (SilverDispatcher.IsOnUIThread)
                SilverDispatcher.StartSafeThread(() => SilverServices.TranslationService.AddHelpMessageNeeded(SilverServices.Context, key, string.Empty)); //Run off thread and let server translate into user language once per run. If the help message exists in DB, the new message will not be saved
            else
                SilverServices.TranslationService.AddHelpMessageNeeded(SilverServices.Context, key, string.Empty);
        } 
        
        private static void SetHelpMessage(string key)
        {
            // The service call blocks, so on the UI thread the method re-runs itself on a
            // background thread and returns at once.
            if(SilverDispatcher.IsOnUIThread)
            {
                SilverDispatcher.StartSafeThread<string>(SetHelpMessage, key); // Force to get off UIThread
                return;
            }

            log.LogDebug(typeof(HelpSystemHelper), "getting help message by key: {0}", key);
            string message = SilverServices.TranslationService.GetHelpMessage(SilverServices.Context, key);
            // Written from a background thread; the notification lets listeners pick up the new
            // text.
            helpMessages[key] = message;
            new HelpSystemNotification(HelpEventType.Changed, key, message).Send();             
        }

        /// <summary>
        /// Returns array of help message keys used to manage help messages
        /// </summary>
        /// <returns></returns>
        public static string[] GetAllHelpMessageKeys()
        {  
            return helpMessages.Keys.ToArray();
        }
    }  

    /// <summary>
    /// Notification sent out when a help message is added or updated    
    /// </summary>
    public sealed class HelpSystemNotification
    {
        public HelpEventType EventType { get; private set; } 
        public string Key { get; private set; }
        public string Value { get; private set; }
        internal HelpSystemNotification(HelpEventType eventType, string key, string value)
        {            
            EventType = eventType;
            Key = key;
            Value = value;
        }
        internal void Send()
        {
            NotificationBusRepository.GetBus(HelpSystemHelper.HELP_NOTIFICATION_BUS).Send(this);
        }
    }
}
