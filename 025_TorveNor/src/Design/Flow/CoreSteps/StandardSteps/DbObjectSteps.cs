/*
 * Exposes one flow and rule step that reports whether a value is the DBNull marker, so a flow can
 * test a database field for a null column value.
 */
using System;
using TorveNor.Design.Flow.StepImplementations;
using TorveNor;
using TorveNor.ServiceLayer.Services.Folder;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Mapping.InputImpl;
using TorveNor.Utilities.Data;
using TorveNor.Utilities;
using NCalc;
using TorveNor.Data.Caching;
using System.Xml.Serialization;
using TorveNor.Data;
using System.Web;
using Newtonsoft.Json;
using System.Data.Common;
using System.Data.OleDb;
using System.Net.Http.Headers;
using System.Net.Mime;
using TorveNor.ServiceLayer;
using System.Xml.Schema;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.Net.Http;
using System.ServiceModel.Channels;
using System.ServiceModel.Dispatcher;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    [EmbeddedElement]
    [ShapeImageAndColorProvider(null, "flow step images|database.svg")]
    [AutoRegisterMethodsOnClass(true, "Integration/Database/Advanced")]
    [AutoRegisterMethodsAsRuleSteps(true, "Database")]
    public class DbObjectSteps
    {
        [AutoRegisterMethodAsRuleStep("Is DBNull")]
        [ExcludeMethodAsDefault]
        public bool ObjectIsDBNull(object value)
        {
            // Compares by reference against the single DBNull.Value instance, so a C# null or any
            // other object gives false, and only the DBNull marker gives true.
            return value == DBNull.Value;
        }
    }
}
