/*
 * An entity search filter that declares no fields and only an empty, parameterless constructor.
 */
using TorveNor.ServiceLayer.Utilities;
using Newtonsoft.Json;
using System.Xml.Serialization;

namespace TorveNor.ServiceLayer.Services.SearchFilters
{
    public class InstanceUserFilter : IEntitySearchFilter
    {
        public InstanceUserFilter()
        {
        }
    }
}
