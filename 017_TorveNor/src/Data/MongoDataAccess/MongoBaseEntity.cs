/*
 * Base for stored Mongo records, giving each a string ID mapped to the document _id field.
 */
using MongoDB.Bson.Serialization.Attributes;
using System;
using System.Runtime.Serialization;

namespace TorveNor.Data.MongoDataAccess
{
    [DataContract]
    public abstract class MongoBaseEntity
    {
        [BsonId]
        [DataMember]
        public String ID { get; set; }
    }
}
