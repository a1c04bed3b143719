/*
 * Describes one unit test runner, fixed at construction to a top entity id and runner type, with
 * its own GUID string as Id.
 */
using System;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Folder;
using ZalvoVia.Mvc.Host.Models.Debugger;

namespace RalroRel.Models.Debugger
{
    /// <summary>
    /// Represents a server-side model that supplies the running of the Unittest Runner.
    /// </summary>
    public class UnittestRunnerModel
    {

        private readonly string _topEntityId; 
        private readonly UnittestRunnerModelType _type; 

        /// <summary>
        /// Each model instance draws a new GUID, so two runners built for the same entity and type
        /// still get distinct Ids.
        /// </summary>
        private string id = Guid.NewGuid().ToString();

        public UnittestRunnerModel(string topEntityId, UnittestRunnerModelType type)
        {
            _topEntityId = topEntityId;
            _type = type; 
        }


        public string Id
        {
            get { return id; }
        }

        public UnittestRunnerModelType Type
        {
            get { return _type; }
        }

        public string TopEntityId
        {
            get { return _topEntityId; }
        }
    }

}
