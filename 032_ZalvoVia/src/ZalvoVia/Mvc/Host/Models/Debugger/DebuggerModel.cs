/*
 * Two view models for debugging screens. DebuggerModel is a settable bag describing which entity
 * is being debugged and whether it has inputs and outputs. UnittestRunnerModel is immutable after
 * construction and pairs a top entity id and runner type with its own generated id.
 */
using System;
using System.Web;

namespace ZalvoVia.Mvc.Host.Models.Debugger
{
    public class DebuggerModel
    {
        public DebuggerModel() {
        }

        public string TopTrackingId { get; set; }

        public DebuggerModelType DebuggerType { get; set; }
        public bool HasInputs { get; set; }
        public bool HasOutputs { get; set; }
        public string EntityName { get; set; }
    }

    public class UnittestRunnerModel
    {
        public UnittestRunnerModel(string topEntityId, UnittestRunnerModelType type)
        {
            this._topEntityId = topEntityId;
            this._type = type;
        }
        private readonly string _topEntityId;
        /// <summary>
        /// Generated once per instance, so every runner model gets a new GUID string even for the
        /// same entity and type.
        /// </summary>
        private string id = Guid.NewGuid().ToString();

        public string Id
        {
            get 
            {
                return id;
            }
        }

        public UnittestRunnerModelType Type { get { return this._type; } }

        public string TopEntityId
        {
            get
            {
                return _topEntityId;
            }
        }
        private readonly UnittestRunnerModelType _type;
    }
}
