using System.Collections.Generic;
using TorveNor.ServiceLayer.Services.ContextData;

namespace Welnotec.Components
{
    /// <summary>
    /// A component that converts its own data between the server form data and the data pairs
    /// sent to and received from the client.
    /// </summary>
    public interface IControlDataToClientDataConverter
    {
        /// <summary>
        /// The data pairs exchanged with the client.
        /// </summary>
        DataPair[] ClientData { get; set; }

        /// <summary>
        /// Sets the component value from server form data; returns whether it was taken.
        /// </summary>
        bool SetServerData(IDictionary<string, object> serverData);

        /// <summary>
        /// The component value as server form data.
        /// </summary>
        IDictionary<string, object> GetServerData();

        /// <summary>
        /// State the component keeps on the server between requests.
        /// </summary>
        DataPair[] GetServerStateData();

        void SetServerStateData(IDictionary<string, object> serverStateData);
    }
}
