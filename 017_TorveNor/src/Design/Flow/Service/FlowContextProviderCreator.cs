/*
 * Turns string IDs such as "FLOW|s1|Main" into context providers for a whole flow, a step, an
 * annotation, a link or the flow's inputs. Each branch splits the ID on '|', checks the part
 * count, and returns early with any provider already cached under that exact ID in the session's
 * FlowInfo.Providers. On a miss it loads the flow from the session and builds an inner provider
 * from a flow behavior, the step itself, or reflection over the object. In most branches it wraps
 * that provider in a FlowContextProvider so edits mark the flow changed. SetupProvider then
 * registers the result globally and in the session cache.
 */
using System;
using System.Linq;
using TorveNor;
using TorveNor.Design.Flow.Annotations;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.ServiceLayer;

namespace TorveNor.Design.Flow.Service
{
    class FlowContextProviderCreator : IContextProviderFactory, IInitializable
    {
        /// <summary>
        /// Returns false with a null provider for an empty ID or an unknown prefix, and throws when
        /// a known prefix has the wrong number of parts. Every other path returns true.
        /// </summary>
        public bool GetOrCreateContextProvider(string id, out IContextProvider contextProvider)
        {
            contextProvider = null;
            if (string.IsNullOrEmpty(id))
                return false;

            // Format FLOW|mode|flowName: "FLOW|s1|Main" splits into three parts, so mode is "s1".
            if (id.StartsWith("FLOW|"))
            {
                string[] parts = id.Split('|');
                if (parts.Length != 3)
                    throw new LoggedException("Wrong ID format");
                string mode = parts[1];
                string flowName = parts[2];
                // The mode is stored in the shared static session id before any lookup.
                // FlowSessionDisposer clears it again on Reset.
                FlowEditService.flowSessionId = mode;
                
                // A cache hit returns the provider built earlier for this ID, so repeated requests
                // share one instance.
                contextProvider = GetContextProviderFromSession(mode, id);
                if (contextProvider != null)
                    return true;

                Flow flow = FlowEditService.GetFlowFromSession(mode, true);
                // A behavior that supplies a non-null provider becomes the inner provider. If
                // there is no such behavior, or it returns null, the fallback below exposes the
                // Flow object itself through reflection.
                IContextProviderFlowBehavior flowBehavior = flow.GetFlowBehavior() as IContextProviderFlowBehavior;
                if (flowBehavior != null)
                {
                    IContextProvider provider = flowBehavior.GetContextProvider(flow);
                    if (provider != null)
                    {
                        contextProvider = new FlowContextProvider(flow);
                        (contextProvider as FlowContextProvider).AddProvider(provider);
                    }
                }
                if (contextProvider == null)
                {
                    contextProvider = new FlowContextProvider(flow);
                    (contextProvider as FlowContextProvider).AddProvider(new ReflectionContextProvider(flow));
                }
                            
                // Reached only on a cache miss, so each new provider is registered once here.
                SetupProvider(id, contextProvider, mode);
                return true;
                
                
            }
            else if (id.StartsWith("FLOW_STEP|"))
            {
                // Format FLOW_STEP|session|flowName|stepId|isWrapped. For
                // "FLOW_STEP|s1|Main|42|true" the step id is "42" and the wrapped flag is true.
                // Any text other than exactly "true" counts as false.
                string[] parts = id.Split('|');
                if (parts.Length != 5)
                    throw new LoggedException("Wrong ID format");
                
                string flowSessionId = parts[1];
                string flowName = parts[2];
                string stepId = parts[3];
                string isWrapped = parts[4];

                contextProvider = GetContextProviderFromSession(flowSessionId, id);
                if (contextProvider != null)
                    return true;

                // The shared session id is updated only after the first cache check misses.
                FlowEditService.flowSessionId = flowSessionId;

                contextProvider = GetContextProviderFromSession(flowSessionId, id);
                if (contextProvider != null)
                    return true;

                Flow flow = FlowEditService.GetFlowFromSession(FlowEditService.flowSessionId, true);
                FlowStep step = flow.GetStepById(stepId);
                // An unknown step id does not fail; it yields a placeholder whose read-only
                // properties show an error message and the requested id.
                if (step == null)
                {
                    contextProvider = new FlowContextProvider(flow);
                    (contextProvider as FlowContextProvider).AddProvider(new ReflectionContextProvider(new StepNotFoundDummy(stepId)));
                }
                else
                {
                    // A wrapped step that implements IContextProviderStep supplies its own
                    // provider. Any other step gets a FlowStepContextProvider, which receives the
                    // isWrapped flag.
                    if (step.WrappedStep is IContextProviderStep provider)
                    {
                        contextProvider = new FlowContextProvider(flow);
                        (contextProvider as FlowContextProvider).AddProvider(provider.GetContextProvider(step));
                    }
                    else
                    {
                        contextProvider = new FlowStepContextProvider(flow, step, isWrapped == "true");
                    }
                }

                // The flow behavior may adjust whichever step provider was built, including the
                // placeholder case. When that happens, the step passed in is null.
                IContextProviderStepFlowBehavior stepBehavior = flow.GetFlowBehavior() as IContextProviderStepFlowBehavior;
                if (stepBehavior != null)
                {
                    stepBehavior.ProcessStepContextProvider(step, contextProvider as BlenderContextProvider);
                }

                SetupProvider(id, contextProvider, flowSessionId);
                return true;
            }
            else if (id.StartsWith("FLOW_ANN|"))
            {
                // Format FLOW_ANN|session|flowName|annId, four parts. The annotation used is the
                // first whose Id equals annId.
                string[] parts = id.Split('|');
                if (parts.Length != 4)
                    throw new LoggedException("Wrong ID format");
                string flowSessionId = parts[1];
                string flowName = parts[2];
                string annId = parts[3];

                contextProvider = GetContextProviderFromSession(flowSessionId, id);
                if (contextProvider != null)
                    return true;

                FlowEditService.flowSessionId = flowSessionId;

                contextProvider = GetContextProviderFromSession(flowSessionId, id);
                if (contextProvider != null)
                    return true;

                FlowEditService.flowSessionId = flowSessionId;
                Flow flow = FlowEditService.GetFlowFromSession(FlowEditService.flowSessionId, true);
                FlowAnnotation ann = flow.Annotations.FirstOrDefault(a => a.Id == annId);

                contextProvider = new FlowContextProvider(flow);
                (contextProvider as FlowContextProvider).AddProvider(new ReflectionContextProvider(ann));
                SetupProvider(id, contextProvider, flowSessionId);
                return true;
            }
            else if (id.StartsWith("FLOW_LINK|"))
            {
                // Format FLOW_LINK|session|flowName|linkId, four parts. The connection used is the
                // first in StepConnections whose Id equals linkId.
                string[] parts = id.Split('|');
                if (parts.Length != 4)
                    throw new LoggedException("Wrong ID format");
                string flowSessionId = parts[1];
                string flowName = parts[2];
                string linkId = parts[3];

                contextProvider = GetContextProviderFromSession(flowSessionId, id);
                if (contextProvider != null)
                    return true;

                Flow flow = FlowEditService.GetFlowFromSession(flowSessionId, true);
                StepConnection con = flow.StepConnections.FirstOrDefault(c => c.Id == linkId);

                // A link behavior can supply the provider; otherwise the connection is exposed
                // through reflection. Either result is wrapped at the next step so link edits mark
                // the flow changed.
                ILinkContextProviderFlowBehavior behavior = flow.GetFlowBehavior() as ILinkContextProviderFlowBehavior;
                if (behavior != null)
                {
                    contextProvider = behavior.GetContextProvider(flow, con);
                }
                else
                {
                    contextProvider = new ReflectionContextProvider(con);
                }
                contextProvider = new FlowContextProvider(flow, contextProvider);
                SetupProvider(id, contextProvider, flowSessionId);
                return true;
            }
            else if (id.StartsWith("FLOW_INPUTS"))
            {
                // Format FLOW_INPUTS|session|flowName, three parts.
                string[] parts = id.Split('|');
                if (parts.Length != 3)
                    throw new Exception("Wrong ID format");
                string flowSessionId = parts[1];
                string flowName = parts[2];

                contextProvider = GetContextProviderFromSession(flowSessionId, id);
                if (contextProvider != null)
                    return true;

                Flow flow = FlowEditService.GetFlowFromSession(flowSessionId, true);
                // The flow's inputs are edited through an EditInputDataModel over the flow,
                // exposed by reflection.
                contextProvider = new ReflectionContextProvider(new EditInputDataModel<FlowStep>(flow));
                contextProvider = new FlowContextProvider(flow, contextProvider);
                SetupProvider(id, contextProvider, flowSessionId);
                return true;
            }

            return false;
        }

        /// <summary>
        /// Registers the provider globally under the ID and caches it per session so the next
        /// request for the same ID short-circuits. It also sets AutoReset on the provider.
        /// </summary>
        void SetupProvider(string id, IContextProvider contextProvider, string sessionId)
        {
            ContextProviderRegistration.RegisterContext(id, contextProvider);
            RegisterContextProviderForSession(sessionId, id, contextProvider);
            contextProvider.AutoReset = true;
        }

        /// <summary>
        /// Looks the session up with false as the second argument. The result is null when that
        /// yields no FlowInfo or the ID is not cached.
        /// </summary>
        IContextProvider GetContextProviderFromSession(string sessionId, string id)
        {
            IContextProvider ret = null;
            FlowEditService.FlowInfo info = FlowEditService.GetFlowInfoFromSession(sessionId, false);
            if (info != null)
                info.Providers.TryGetValue(id, out ret);
            return ret;
        }

        /// <summary>
        /// When the session has no FlowInfo, nothing is cached. The provider stays registered
        /// globally, but the next request for the ID builds a new one.
        /// </summary>
        void RegisterContextProviderForSession(string sessionId, string id, IContextProvider provider)
        {
            FlowEditService.FlowInfo info = FlowEditService.GetFlowInfoFromSession(sessionId, false);
            if (info != null)
                info.Providers[id] = provider;
        }

        /// <summary>
        /// Registers this instance as a context provider factory, so IDs are resolved through
        /// GetOrCreateContextProvider.
        /// </summary>
        public void Initialize()
        {
            ContextProviderRegistration.RegisterContextFactory(this);
        }

        /// <summary>
        /// Placeholder object shown through reflection when a step id does not match any step. Both
        /// properties carry ReadonlyEditor, and their setters are empty, so any edit is discarded.
        /// </summary>
        private sealed class StepNotFoundDummy
        {
            readonly string stepId;
            internal StepNotFoundDummy(string stepId)
            {
                this.stepId = stepId;
            }

            [ReadonlyEditor]
            [PropertyClassification(10, "Message", new string[] { "Error" })]

            public string Message
            {
                get { return "Flow Step Not Found!"; }
                set { }
            }

            [ReadonlyEditor]
            [PropertyClassification(20, "Step Id", new string[] { "Error" })]

            public string StepId
            {
                get { return stepId; }
                set { }
            }
        }
    }
}
