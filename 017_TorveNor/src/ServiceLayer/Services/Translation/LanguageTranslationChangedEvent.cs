using TorveNor.ServiceLayer.Services.ClientEvents;
using System.Runtime.Serialization;

namespace TorveNor.ServiceLayer.Services.Translation
{
    /// <summary>
    /// An event that is sent to the client to indicate that it should make
    /// another request to get the translations
    /// </summary>
    [DataContract]
    public sealed class LanguageTranslationChangedEvent : IMergeableEvent, IPlatformEvent
    {
        public LanguageTranslationChangedEvent(string language)
        {
            Language = language;
        }

	/// <summary>
	/// The language code that has changed
	/// </summary>
        [DataMember]
        public string Language { get; set; }

        #region IMergeableEvent Members

        /// <summary>
        /// Two pending change events merge only when they name the same language, so clients
        /// refetch each changed language once.
        /// </summary>
        public bool CanMergeInto(IMergeableEvent ev)
        {
            LanguageTranslationChangedEvent eventItem = ev as LanguageTranslationChangedEvent;
            return eventItem != null && eventItem.Language == this.Language;
        }

        /// <summary>
        /// Nothing is copied because a matching event already carries the only data, the language
        /// code.
        /// </summary>
        public void MergeInto(IMergeableEvent ev)
        {
            // Do nothing
        }

        #endregion
    }
}
