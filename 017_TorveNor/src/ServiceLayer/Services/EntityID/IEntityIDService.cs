/*
 * WCF contract for generating identifiers keyed by a prefix, extending the generic entity and
 * activation contracts over EntityIDData.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Logging;
using System;
using System.ServiceModel;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ServiceLayer.Services.EntityID
{
    [ServiceContract]
    public interface IEntityIDService : IBaseEntityService<EntityIDData>, IBaseEntityActivationService
    {
        /// <summary>
        /// Takes the pad character as a string plus a target length, unlike GetNextID, which takes
        /// only the prefix.
        /// </summary>
        [OperationContract]
        String GetNextIDFillWithPadChar(AbstractUserContext context, string prefix, string padChar, int length);

        [OperationContract]
        String GetNextID(AbstractUserContext context, string prefix);
        /// <summary>
        /// Returns an int rather than a formatted string.
        /// </summary>
        [OperationContract]
        int GetNextNumber(AbstractUserContext context, string prefix);
    }
}
