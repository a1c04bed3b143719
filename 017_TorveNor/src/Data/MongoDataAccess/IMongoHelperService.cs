/*
 * Declares a WCF service contract, built on IAuthenticatedService, for moving folder entities and
 * archived folder data into Mongo, saving archived folder data back out of it, and listing stored
 * Mongo entity data; every operation takes the caller's user context.
 */
using System.ServiceModel;
using TorveNor.Data.ORMapper;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Utilities;
using MongoDB.Bson;
using MongoDB.Bson.Serialization;
using MongoDB.Driver;

namespace TorveNor.Data.MongoDataAccess
{
    [ServiceContract]
    public interface IMongoHelperService : IAuthenticatedService
    {
        [OperationContract]
        void MoveEntityToMongo(AbstractUserContext userContext, AbstractFolderEntity entity);

        [OperationContract]
        void MoveArchivedDataToMongo(AbstractUserContext userContext, string folderId);

        [OperationContract]
        void SaveArchivedDataFromMongo(AbstractUserContext userContext, string folderId);

        [OperationContract]
        MongoEntityData[] GetAllMongoEntityData(AbstractUserContext userContext);
    }



}
