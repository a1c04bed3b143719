using System;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;

namespace TorveNor.Design.Flow.Service.Debugging.DebugData
{
    /// <summary>
    /// Platform entity fetcher for debug data.
    /// </summary>
    public class DebugDataPlatformEntityFetcher : IPlatformEntityFetcher, IInitializable
    {
		/// <summary>
		/// Gets the platform entity for the given type.
		/// </summary>
		/// <param name="id">The id.</param>
		/// <param name="type">The type.</param>
		/// <returns></returns>
        public IPlatformEntity GetPlatformEntity(string id, Type type)
        {
            // The type argument is ignored; every registered type is looked up by id alone in
            // DebugDataStorage.
            return DebugDataStorage.Retrieve(id, false);
        }

		/// <summary>
		/// Initializes this instance.
		/// </summary>
        public void Initialize()
        {
            // Each type is registered on its own, so a debug type left out of this list is not
            // resolved through this fetcher.
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(AbstractDebugEntity), this);
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(FlowDebugData), this);
            PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(RuleDebugData), this);
			PlatformEntityFetcher.Instance.RegisterObjectForType(typeof(FormDebugData), this);
        }
    }

    /// <summary>
    /// Item holding connection data for a stored debug data entry.
    /// </summary>
    [System.Runtime.Serialization.DataContract]
    public sealed class DebugDataInfo
    {
        /// <summary>
        /// Gets or sets the debug data id.
        /// </summary>
        /// <value>
        /// The debug data id.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public string DebugDataId { get; set; }

        /// <summary>
        /// Gets or sets the type of the entity.
        /// </summary>
        /// <value>
        /// The type of the entity.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public DebugDataRootType EntityType { get; set; }

        /// <summary>
        /// Gets or sets the entity id.
        /// </summary>
        /// <value>
        /// The entity id.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public string EntityId { get; set; }

        /// <summary>
        /// Gets or sets the tracking id.
        /// </summary>
        /// <value>
        /// The tracking id.
        /// </value>
        [System.Runtime.Serialization.DataMember]
        public string TrackingId { get; set; }
    }
}
