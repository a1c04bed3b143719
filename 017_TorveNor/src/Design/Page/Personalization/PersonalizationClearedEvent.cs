/*
 * Client event announcing that one personalization was cleared. Two such events merge when their
 * personalizations share page id, part id and scope, and merging keeps the other event's
 * personalization.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.Design.Page.Personalization
{
    [DataContract]
    public class PersonalizationClearedEvent : IPlatformEvent, IMergeableEvent
    {
        [DataMember]
        public Personalization Personalization { get; set; }

        public bool CanMergeInto(IMergeableEvent ev)
        {
            PersonalizationClearedEvent compare = ev as PersonalizationClearedEvent;
            // Account, name and user scope are not compared, so clears by different accounts on
            // the same page, part and scope count as mergeable.
            if (compare != null 
                && compare.Personalization.PageId == Personalization.PageId 
                && compare.Personalization.PartId == Personalization.PartId
                && compare.Personalization.Scope == Personalization.Scope)
            {
                return true;
            }

            return false;
        }

        public void MergeInto(IMergeableEvent ev)
        {
            PersonalizationClearedEvent compare = ev as PersonalizationClearedEvent;
            if (compare != null)
            {
                this.Personalization = compare.Personalization;
            }
        }
    }
}
