/*
 * Declares a contract with one read-write string property that implementing components expose and
 * assign.
 */
using TorveNor.Design.Properties;
using TorveNor;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.Utilities;
using TorveNor.Design.Form;
using System.ComponentModel.Design;
using TorveNor.Design.ConfigurationStorage;
using TorveNor.Design.Flow;
using TorveNor.Design.Form.ComponentData;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.Xml.Serialization;

namespace Welnotec.Components
{
    public interface IJqgridFormatter
    {
        /// <summary>
        /// Only the property's shape is fixed here; the content and format of the string are left
        /// to implementers and callers.
        /// </summary>
        string Formatter { get; set; }
    }
}
