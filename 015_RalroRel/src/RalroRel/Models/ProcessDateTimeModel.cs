/*
 * Carries an action's unique name, an entity id and entity info, together with a date and time
 * value.
 */
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;
using System;

namespace RalroRel.Models
{
    public class ProcessDateTimeModel
    {
        public string actionUniqueName { get; set; }
        public string EntityId { get; set; }
        public string entityInfo { get; set; }
        public DateTime dateTime { get; set; }
    }
}
