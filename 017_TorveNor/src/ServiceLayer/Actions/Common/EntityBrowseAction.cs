/*
 * Supplies entity data for browsing in one of two ways. Constructors either take a callback that
 * GetEntityData runs to produce ResultData on demand, or take a ready ResultData that is
 * serialized with the action. Both paths attach web form and Silverlight handlers.
 * EntityBrowseData is a separate serializable record of an entity's ID, type, name and a
 * string-to-string data map.
 */
using System;
using System.Collections.Generic;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Handlers;
using TorveNor.ServiceLayer.Utilities;
using System.Runtime.Serialization;
using TorveNor.Design.Report.Service.Comunication;
using TorveNor.Data.DataTypes;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class EntityBrowseAction : BaseActionType
    {

        #region FIELDS

        /// <summary>
        /// Assigned only by the callback constructors; null when the action was built from a
        /// ResultData.
        /// </summary>
        private readonly InvokeServiceMethodWithReturn<ResultData> serviceMethod;

        #endregion

        #region PROPERTIES
        [DataMember]
        public ResultData ResultData { get; set; }

        /// <summary>
        /// Instance field initializer, so it exists before any constructor assigns
        /// WebFormActionHandler.
        /// </summary>
        private readonly TorveNor.ServiceLayer.Actions.Handlers.WebFormActionHandler webHandler = new TorveNor.ServiceLayer.Actions.Handlers.WebFormActionHandler("ZalvoVia.Host.Actions.Handlers.Concrete.EntityBrowseActionHandler");

        #endregion

        #region CONSTRUCTORS

        public EntityBrowseAction(string name, string description, string category, InvokeServiceMethodWithReturn<ResultData> serviceMethod)
            : base(name, description, category)
        {
            this.serviceMethod = serviceMethod;
            WebFormActionHandler = webHandler;
            SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("EntityBrowseActionHandler");
        }

        public EntityBrowseAction(string name, string description, InvokeServiceMethodWithReturn<ResultData> serviceMethod) : this(name, description, null, serviceMethod)
        {
        }

        /// <summary>
        /// Precomputed form: ResultData is set and serviceMethod stays null, so GetEntityData
        /// cannot be used on this instance.
        /// </summary>
        public EntityBrowseAction(string name, string description, string category, ResultData resultData)
            : base(name, description, category)
        {
            this.ResultData = resultData;
            WebFormActionHandler = webHandler;
            SilverLightActionHandler = SilverLightActionHandler.GetDefaultTypeAssemblyQualifiedName("EntityBrowseActionHandler");
        }

        public EntityBrowseAction(string name, string description, ResultData resultData)
            : this(name, description, null, resultData) 
        { }

        #endregion

        #region PUBLIC METHODS

        /// <summary>
        /// Runs the callback on each call and does not store the result in ResultData.
        /// </summary>
        public ResultData GetEntityData(AbstractUserContext userContext, string entityID)
        {
            return serviceMethod(userContext, entityID);
        }

        #endregion
    }

    /// <summary>
    /// Marked both Serializable and DataContract, so binary and data-contract serializers can
    /// handle it; all four properties are data members.
    /// </summary>
    [Serializable]
    [DataContract]
    public class EntityBrowseData
    {
        #region FIELDS

        private string entityID;
        private string entityType;
        private string entityName;
        private Dictionary<string, string> dataCollection;

        #endregion

        #region CONSTRUCTORS

        public EntityBrowseData()
        {
        }

        #endregion

        #region PROPERTIES

        [DataMember]
        public string EntityID
        {
            get { return entityID; }
            set { entityID = value; }
        }

        [DataMember]
        public string EntityType
        {
            get { return entityType; }
            set { entityType = value; }
        }

        [DataMember]
        public string EntityName
        {
            get { return entityName; }
            set { entityName = value; }
        }

        /// <summary>
        /// Null until assigned; the parameterless constructor does not create the dictionary.
        /// </summary>
        [DataMember]
        public Dictionary<string, string> DataCollection
        {
            get { return dataCollection; }
            set { dataCollection = value; }
        }

        #endregion
    }
}
