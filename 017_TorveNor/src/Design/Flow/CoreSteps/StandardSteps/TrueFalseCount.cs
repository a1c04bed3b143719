/*
 * A plain holder for two integer counters, TrueCount and FalseCount.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.Accounts;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties;
using TorveNor.Utilities;
using Newtonsoft.Json;
using HtmlAgilityPack;
using TorveNor.Data.ORMapper;
using System.Linq.Expressions;
using Decisions.DateTimeModifier;
using TorveNor.Design.Flow.CoreSteps.Validation;
using System.IO.Compression;
using TorveNor;
using TorveNor.Design.Flow;
using TorveNor.ServiceLayer.Services;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Resembly;
using TorveNor.ServiceLayer.Services.Suggestion;
using TorveNor.Design.Flow.Service.Debugging.Samples;
using TorveNor.Data.ORMapper.Expressions;
using TorveNor.Data.ORMapper.Expressions.Comparison;
using TorveNor.Data.ORMapper.Expressions.Comparison.NonParameterized;
using TorveNor.Data.ORMapper.Expressions.Functional;
using TorveNor.Data.ORMapper.Expressions.Functional.User;
using TorveNor.Design.Flow.Storage.Synchronization;

namespace TorveNor.Design.Flow.CoreSteps.StandardSteps
{
    /// <summary>
    /// Both counts start at zero and have public setters with no checks, so any int, including
    /// negative values, can be stored. The class keeps no total, so a caller that needs the sum
    /// must add TrueCount and FalseCount itself.
    /// </summary>
    public class TrueFalseCount
    {
        public int TrueCount
        {
            get;
            set;
        }
        public int FalseCount
        {
            get;
            set;
        }
    }
}
