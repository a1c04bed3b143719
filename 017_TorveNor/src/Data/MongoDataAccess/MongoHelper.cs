/*
 * Wraps a MongoDB client for generic typed storage: each operation resolves the current instance's
 * database, then uses a collection named after the type's simple name, so documents of type T
 * always go to collection "T". One client is created in the constructor and shared by every call,
 * while database and collection handles are fetched again on each call.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using MongoDB.Driver;
using MongoDB.Bson.Serialization;
using MongoDB.Bson;
using TorveNor.ServiceLayer;
namespace TorveNor.Data.MongoDataAccess
{
    public class MongoHelper : IDisposable
    {
        #region Private Vars

        MongoClient server;

        const string CONNECTION_STRING = "mongodb://localhost/";

        private IMongoDatabase GetDatabase()
        {
            return server.GetDatabase(GetDatabaseName());
        }

        /// <summary>
        /// Chooses the database name from the instance settings, or from the global settings when
        /// there are none.
        /// </summary>
        private string GetDatabaseName()
        {
            string dbName;
            // AppDomainName is used only when instance settings exist and carry a non-empty
            // connection string; otherwise the default instance name applies.
            if (Settings.InstanceSettings != null && !string.IsNullOrEmpty(Settings.InstanceSettings.DatabaseConnectString))
            {
                dbName = Settings.InstanceSettings.AppDomainName;
            }
            else
            {
                dbName = ServiceLayer.Settings.GetSettings().DefaultInstanceName;
            }
            // Dots become underscores, so a name such as "x.y" yields database "x_y".
            return dbName.Replace('.', '_');
        }
        #endregion





        public MongoHelper()
        {
            server = new MongoClient(CONNECTION_STRING);
        }
        public void Add<T>(T item) where T : class,  new ()
        {
            GetDatabase().GetCollection<T>(typeof(T).Name)
                    .InsertOne(item);
        }

        /// <summary>
        /// Sends all items to the same collection in one batch insert call.
        /// </summary>
        public void Add<T>(IEnumerable<T> item) where T : class,  new()
        {
            GetDatabase().GetCollection<T>(typeof(T).Name)
                 .InsertMany(item);

        }




        public void Update<T>(T item) where T : class, new()
        {
            if (item == null)
                throw new ArgumentNullException("item");

            // Only MongoBaseEntity subclasses are accepted, because their ID is the _id match key
            // below.
            MongoBaseEntity mongoItem = item as MongoBaseEntity;
            if (mongoItem == null)
                throw new ArgumentException("You cannot save items which are not inheriting from MongoEntityBase");
            // Upsert: replaces the document with the same _id, or inserts the item if no such
            // document exists.
            GetDatabase()
                .GetCollection<T>(typeof(T).Name)
                .ReplaceOne(Builders<T>.Filter.Eq("_id", mongoItem.ID), item, new ReplaceOptions { IsUpsert = true });
        }

        /// <summary>
        /// Removes every document whose _id equals id; if none match, nothing is deleted and no
        /// error is raised.
        /// </summary>
        public void Delete<T>(string id) where T : class, new()
        {
            GetDatabase().GetCollection<T>(typeof(T).Name)
                .DeleteMany(Builders<T>.Filter.Eq("_id", id));
        }

        /// <summary>
        /// Returns null when no document has this id.
        /// </summary>
        public  T GetById<T>(string id) where T : class,new()
        {
            return GetDatabase().GetCollection<T>(typeof(T).Name)
                        .Find(Builders<T>.Filter.Eq("_id", id)).FirstOrDefault();
        }

        /// <summary>
        /// Gives callers the raw collection for operations this class does not wrap.
        /// </summary>
        public IMongoCollection<T> GetCollection<T>() where T:class, new ()
        {
            return GetDatabase().GetCollection<T>(typeof(T).Name);
        }

        /// <summary>
        /// Returns a query that has not yet run; it reaches the server only when the caller
        /// enumerates or materializes it.
        /// </summary>
        public IFindFluent<T, T> Find<T>(FilterDefinition<T> query) where T : class,new ()
        {
            return GetDatabase().GetCollection<T>(typeof(T).Name)
                                    .Find(query);
        }

        /// <summary>
        /// The empty filter matches every document in the collection.
        /// </summary>
        public IFindFluent<T, T> FindAll<T>() where T : class, new()
        {
            return GetDatabase().GetCollection<T>(typeof(T).Name)
                                .Find(Builders<T>.Filter.Empty);
        }


        public void Dispose()
        {
            
        }

        public void ShrinkDataBase()
        {

        }

    }
}
