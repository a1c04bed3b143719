/*
 * Names the object that mapping operations act on, either a live edit session or a stored element,
 * and resolves it to that object. CreateFromRegistration fills the context from an element
 * registration. GetObject then returns the flow, rule, matrix rule or form surface. A handler type
 * named in HandlerName, when it can be loaded, takes precedence over the built-in lookup. Within
 * the built-in lookup, a session id takes precedence over an element id.
 */
using TorveNor;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.ImportExport;
using TorveNor.Utilities.FrameworkUnitTests;
using System;
using System.Runtime.Serialization;
using System.Web;
using TorveNor.Design.Properties;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer;
using TorveNor.Utilities.Data;
using TorveNor.Utilities;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Design.Form;
using TorveNor.ServiceLayer.Actions.Common;
using CyroTec.Data.DataStore;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ComponentData;

namespace TorveNor.Design.Flow.Service
{
    [DataContract]
    public class MappingContext
    {
        #region Properties
        [DataMember]
        public MappingContextType Type { get; set; }
        [DataMember]
        public string HandlerName { get; set; }
        [DataMember]
        public string SessionId { get; set; }
        [DataMember]
        public string ElementId { get; set; }
        [DataMember]
        public string StepId { get; set; }
        [DataMember]
        public bool UseFormSessionInfo { get; set; }
        #endregion

        #region Public Methods
        /// <summary>
        /// Allows tuple-style unpacking, e.g. var (type, sessionId, stepId) = context. HandlerName,
        /// ElementId and UseFormSessionInfo are not included.
        /// </summary>
        public void Deconstruct(out MappingContextType type, out string sessionId, out string stepId)
        {
            type = Type;
            sessionId = SessionId;
            stepId = StepId;
        }

        public static MappingContext CreateFromRegistration(ElementRegistration reg)
        {
            reg.AssertArgument("reg");

            var type = MappingContextType.Flow;
            // Maps each basic element kind to one of four context types, e.g. TruthTable to Rule
            // and DiagramTile to Form. Any kind not listed throws, so unsupported elements get no
            // context.
            switch (reg.GetBasicElementType())
            {
                case ElementType.Flow:
                case ElementType.SimpleFlow:
                case ElementType.AgentFlow:
                case ElementType.EmbeddedFlow:
                case ElementType.RuleChain:
                    type = MappingContextType.Flow;
                    break;
                case ElementType.AgentRule:
                case ElementType.EmbeddedRule:
                case ElementType.Rule:
                case ElementType.TruthTable:
                case ElementType.RuleTable:
                    type = MappingContextType.Rule;
                    break;
                case ElementType.MatrixRule:
                    type = MappingContextType.Matrix;
                    break;
                case ElementType.Form:
                case ElementType.DiagramTile:
                case ElementType.EndForm:
                case ElementType.SimpleForm:
                    type = MappingContextType.Form;
                    break;
                default:
                    throw new Exception("Mapping Context can not be created for " + reg.GetBasicElementType().ToString());
            }

            // Only ElementId and Type are set, so GetObject on the result takes the element-id
            // path and loads the stored element rather than a session.
            return new MappingContext
            {
                ElementId = reg.ComponentRegistrationId,
                Type = type,
            };
        }

        /// <summary>
        /// Returns null for an object of the wrong type unless throwIfNull is set. In that case a
        /// wrong type and a null lookup result both throw with the same message.
        /// </summary>
        public T GetObject<T>(bool throwIfNull = false) where T : class
        {
            T result = GetObject() as T;
            if (result == null && throwIfNull)
            {
                throw new Exception("Host does not implement " + typeof(T).FullName);
            }
            return result;
        }

        public object GetObject()
        {
            // At least one of the two ids is required. When both are present, the session wins.
            if (string.IsNullOrEmpty(SessionId) && string.IsNullOrEmpty(ElementId))
            {
                throw new LoggedException("SessionId or ElementId must be provided in context");
            }

            if (!string.IsNullOrEmpty(HandlerName))
            {
                // The handler type is looked up by full name and created through its parameterless
                // constructor on every call. If the lookup yields null, or a type that is not an
                // IMappingContextHandler, resolution falls through to the built-in cases below.
                Type type = TypeUtilities.FindTypeByFullName(HandlerName, true);
                if (type != null && typeof(IMappingContextHandler).IsAssignableFrom(type))
                {
                    IMappingContextHandler handler = Activator.CreateInstance(type) as IMappingContextHandler;
                    if (handler != null)
                    {
                        return handler.GetFromContext(this);
                    }
                }
            }

            if (!string.IsNullOrEmpty(SessionId))
            {
                object data;
                switch (Type)
                {
                    case MappingContextType.Flow:
                        data = BaseEditService<Flow, FlowStep>.GetFlowFromSession(SessionId, true);
                        break;
                    case MappingContextType.Rule:
                        data = BaseEditService<Rule, RuleStep>.GetFlowFromSession(SessionId, true);
                        break;
                    case MappingContextType.Matrix:
                        // A missing matrix session gives null here rather than an exception,
                        // because of the null-conditional access.
                        data = MatrixRuleEditService.GetSessionInfo(SessionId, false)?.matrixRule;
                        break;
                    case MappingContextType.Form:
                        // UseFormSessionInfo selects the surface from FormService's session info
                        // instead of the designer surface from FormDesignerService for the same
                        // session id.
                        data = this.UseFormSessionInfo ? 
                            (object)FormService.GetFormSessionInfo(SessionId, true).FormSurface
                            : FormDesignerService.GetFormDesignerInfo(SessionId).Surface;
                        break;
                    default:
                        throw new LoggedException("Unknown this type encountered " + Type.ToString());
                }

                return data;
            }
            else if (!string.IsNullOrEmpty(ElementId))
            {
                object data;
                switch (Type)
                {
                    case MappingContextType.Flow:
                        data = FlowEngine.LoadFlowByID(ElementId, false /* returnNewOnEmptyConfiguration */, true /* useCached */, true /* returnIamEditing */);
                        break;
                    case MappingContextType.Rule:
                        // Loads the rule by id with the same three flag values passed to the flow
                        // load above.
                        data = RuleEngine.LoadRuleByID(ElementId, false, true, true);
                        break;
                    case MappingContextType.Matrix:
                        data = MatrixRuleEngine.GetMatrixRuleById(ElementId, true, false, true);
                        break;
                    case MappingContextType.Form:
                        data = FormSurfaceHelpers.GetFromRegistration(ElementId);
                        break;
                    default:
                        throw new LoggedException("Unknown this type encountered " + Type.ToString());
                }

                return data;
            }

            return null;
        }
        #endregion
    }
}
