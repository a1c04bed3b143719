/*
 * Maps a rule phrase to the rule_phrase table: an id primary key, a phrase column with a named
 * index, and the owning rule's id in rule_id.
 */
using System;

using TorveNor.Data.ORMapper;

namespace TorveNor.ServiceLayer.Services.ConfigurationStorage
{
    [ORMEntity("rule_phrase")]
    public class RulePhrase : BaseORMEntity
    {
        /// <summary>
        /// The primary key is the private field, exposed through Id.
        /// </summary>
        [ORMPrimaryKeyField]
        private String id;

        public string Id
        {
            get { return id; }
            set { id = value; }
        }
        
        [ORMField("phrase")]
        [ORMFieldIndex("phrase_INDEX", false)]
        public string Phrase { get; set; }

        [ORMField("rule_id")]
        public string RuleId { get; set; }
    }
}
