/*
 * Three OData service kinds; Description attributes give display names to DynamicsAX and MsGraph.
 */
using System.ComponentModel;

namespace TorveNor.ServiceLayer.Services.ExternalServiceReference
{
    public enum ODataServiceType
    {
        OData,
        [Description("Dynamics AX")]
        DynamicsAX,
        [Description("MS Graph")]
        MsGraph
    }
}
