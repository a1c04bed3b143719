/*
 * Client event announcing changed personalizations. It can merge with another change event only
 * when both carry the same personalizations in the same order.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services.ClientEvents;

namespace TorveNor.Design.Page.Personalization
{
    [DataContract]
    public class PersonalizationChangeEvent : IPlatformEvent, IMergeableEvent
    {
        [DataMember]
        public Personalization[] Personalizations {get; set;}

        public bool CanMergeInto(IMergeableEvent ev)
        {
            PersonalizationChangeEvent compare = ev as PersonalizationChangeEvent;
            if (compare != null && compare.Personalizations.SequenceEqual(this.Personalizations))
            {
                return true;
            }

            return false;
        }

        public void MergeInto(IMergeableEvent ev)
        {
            PersonalizationChangeEvent compare = ev as PersonalizationChangeEvent;
            if (compare != null)
            {
                // Puts the other event's items first, then this event's, and drops duplicates by
                // default equality. For example, other [A,B] merged with this [B,C] gives [A,B,C].
                this.Personalizations = compare.Personalizations.Union(this.Personalizations).ToArray();
            }
        }
    }
}
