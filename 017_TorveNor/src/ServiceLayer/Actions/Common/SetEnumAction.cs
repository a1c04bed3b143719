/*
 * A generic action type whose shown behaviour is only handing a name, description and optional
 * category to its base action type.
 */
using System.Runtime.Serialization;
using TorveNor.ServiceLayer.Services;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.CoreSteps;

namespace TorveNor.ServiceLayer.Actions.Common
{
    [DataContract]
    public class SetEnumAction<T> : BaseActionType
    {
        /// <summary>
        /// Chains to the three-argument constructor with a null category.
        /// </summary>
        public SetEnumAction(string name, string description)
            : this(name, description, (string)null)
        {
        }

        public SetEnumAction(string name, string description, string category)
            : base(name, description, category)
        {
        }
    }
}
