/*
 * Hooks service method calls so that configured flows can run around them. BeforeInvoke and
 * AfterInvoke both scan the cached AspectFlowInterceptorData for entries with the call's method
 * name and the matching Before flag. They keep only entries whose service interface type is
 * assignable from the target object's runtime type, then run the registered flow synchronously
 * through RunFlow with the call arguments. A flow that ends in the "Intercept" outcome either
 * supplies a replacement value or, before the call, stops the method from running.
 */
using TorveNor.AOP;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service.Execution;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace TorveNor.Utilities.AOP.AspectInterceptor
{
    public class ServiceMethodInterceptor : AspectMethodAttribute
    {
        public override BeforeMethodInstructions BeforeInvoke(BeforeInvokeData beforeInvokeData)
        {
            // Matching is by method name alone; the type check below stops a flow from firing for
            // a same-named method on an unrelated service.
            foreach (AspectFlowInterceptorData element in EntityCache<AspectFlowInterceptorData>.GetCache().AllEntities.Where((AspectFlowInterceptorData e) => e.Before && e.MethodName == beforeInvokeData.MethodName))
            {
                if (!string.IsNullOrEmpty(element.ServiceInterfaceName))
                {

                    // The type is looked up by full name on every matching call.
                    Type serviceType = TypeUtilities.FindTypeByFullName(element.ServiceInterfaceName, true);
                    if(serviceType != null)
                    {

                        // Checked against the target's runtime type, so implementations and
                        // subclasses of the stored type match.
                        if (serviceType.IsAssignableFrom(beforeInvokeData.MethodTarget.GetType()))
                        {
                            ElementRegistration elementRegistration = element.GetEntity<ElementRegistration>();
                            if(elementRegistration != null)
                            {
                                KeyValuePair<string,object>[] parms = beforeInvokeData.Parms.Select(p => new KeyValuePair<string, object>(p.Name, p.Value)).ToArray();
            
                                // RunFlow throws when the flow fails or does not complete, and
                                // that exception propagates out of BeforeInvoke.
                                var instruction = RunFlow(elementRegistration, parms);

                                // The first flow ending in Intercept decides and the remaining
                                // matches are not run; any other outcome falls through to the next
                                // matching entry.
                                if(instruction.ResultName == "Intercept")
                                {
                                    if(instruction.ResultData != null && instruction.ResultData.Length > 0)
                                    {
                                        // Only the first result entry is used, which is the single
                                        // Output the before behavior declares.
                                        return new BeforeMethodInstructions(instruction.ResultData[0].OutputValue);
                                    }
                                    // An Intercept with no data still stops the method from
                                    // running.
                                    return new BeforeMethodInstructions { RunMethod = false };
                                }

                            }

                        }
                    }
                }
            }
            // Reached only when no matching flow intercepted.
            return new BeforeMethodInstructions
            {
            };
        }

        /// <summary>
        /// Runs the flow inside a registered SystemUserContext scope, starting it with the
        /// arguments as flow state and a fresh sequential GUID string.
        /// </summary>
        private static FlowCompletedInstruction RunFlow(ElementRegistration r, KeyValuePair<string, object>[] parms)
        {
            using (UserContextHolder.Register(new SystemUserContext()))
            {
                FlowExecutionStateInstruction instruction = FlowEngine.Start(FlowEngine.LoadFlowByID(r.ComponentRegistrationId, false, true, false), new FlowStateData(parms), false, SequentialGuid.NewGuid().ToString()).GetInstructionForCurrentUser();
                if (instruction is ExceptionResultInstruction)
                {
                    throw new LoggedException("Exception executing flow", (instruction as ExceptionResultInstruction).ExceptionValue);
                }
                if (!(instruction is FlowCompletedInstruction))
                {
                    // Any instruction other than completion is an error here, because the caller
                    // needs the outcome within this same call.
                    throw new LoggedException("flow did not complete");
                }
                return (FlowCompletedInstruction)instruction;
                
            }
        }

        public override void AfterInvoke(AfterInvokeData afterInvokeData)
        {
           
            // Unlike BeforeInvoke, every matching after-flow runs. Each one rebuilds its
            // parameters from afterInvokeData, so a later flow sees a result that an earlier one
            // replaced: if flow A intercepts with 5, flow B then receives ServiceMethodResult 5.
            foreach (AspectFlowInterceptorData b in EntityCache<AspectFlowInterceptorData>.GetCache().AllEntities.Where((AspectFlowInterceptorData e) => !e.Before && e.MethodName == afterInvokeData.MethodName))
            {
                if (!string.IsNullOrEmpty(b.ServiceInterfaceName))
                {
                   
                    Type type = TypeUtilities.FindTypeByFullName(b.ServiceInterfaceName, true);
                    if (type != null)
                    {
                        if (type.IsAssignableFrom(afterInvokeData.MethodTarget.GetType()))
                        {
                            ElementRegistration r = b.GetEntity<ElementRegistration>();
                            if (r != null)
                            {
                                List<KeyValuePair<string, object>> parms = afterInvokeData.Parms.Select(p => new KeyValuePair<string, object>(p.Name, p.Value)).ToList();
                                // A null result adds no ServiceMethodResult entry, so that flow
                                // input gets no value.
                                if (afterInvokeData.ResultValue != null)
                                {
                                    parms.Add(new KeyValuePair<string, object>("ServiceMethodResult", afterInvokeData.ResultValue));
                                }
                                var instruction = RunFlow(r, parms.ToArray());
                                if (instruction.ResultName == "Intercept")
                                {
                                    if (instruction.ResultData != null && instruction.ResultData.Length > 0)
                                    {
                                        // Other outcomes, and an Intercept without data, leave the
                                        // result unchanged.
                                        afterInvokeData.ResultValue = instruction.ResultData[0].OutputValue;
                                    }

                                }
                            }

                        }
                    }
                }

            }
        }

        
    }
}
