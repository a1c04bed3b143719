using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.StepFactories;
using TorveNor.Design.ToolboxFilter;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.Utilities;

namespace TorveNor.Design.Flow.StepImplementations
{
    public class InvokeDataMemberFactory : BaseFlowEntityFactory
    {
        public InvokeDataMemberFactory(string rootFolderId, bool agentStepsOnly, bool matrixStepsOnly)
        {
            // Rule-only toolboxes use a different root label. Every path check here compares
            // against this instance's root.
            if (matrixStepsOnly)
            {
                ROOT = "[Data in Rule]";
            }
            // Matching of sub-folder steps is delegated to this factory, built with the same
            // filters.
            otherFactory = new FlowStepFactory(rootFolderId, agentStepsOnly, matrixStepsOnly);
        }

        private FlowStepFactory otherFactory;

        public override String[] GetRootCategories(String flowId, String folderId)
        {
            return new string[] {ROOT};
        }

        #region constants

        private String ROOT = "[Data in Flow]";
        private static String METHOD_SUB = "[Methods]";

        #endregion

        public override String[] GetSubCategories(String[] nodes, String flowId, String folderId)
        {
            List<String> results = new List<string>();

            //1.1 if we have a flow session and the root [Data in Flow], show all the Data elements in the flow

            if (FlowEditService.flowSessionId != null)
            {
                // At the root level, list the data items that can offer methods. Constants, lookup
                // values, arrays, DynamicObject and types that cannot be found are skipped.
                if (ArrayUtilities.IsNotEmpty(nodes) && nodes.FirstOrDefault() == ROOT && nodes.Length == 1)
                {
                    List<DataDescription> dataDescriptions = FlowUtilities.GetAllFlowDataDescriptions(FlowEditService.GetFlowFromSession(FlowEditService.flowSessionId, true));

                    string[] constants = LookupListFlowBehavior.AllValues?.Keys?.ToArray() ?? new string[0];

                    foreach (DataDescription dataDescription in dataDescriptions)
                    {
                        
                        //1.1 if item is in data in flow & it is not a constant, and it is not a primitive add it
                        if (!Flow.IsConstantName(dataDescription.Name) && 
                            !constants.Contains(dataDescription.Name)  )
                        {
                            
                            //I don't care about you primitive types
                            var description = dataDescription.Type?.GetTypeName(); 

                            if (description != null)
                            {
                                var type = TypeUtilities.FindTypeByFullName(description, true);

                                //I don't care about you arrays and dynamic objects
                                if (type != null
                                    && type.IsArray == false 
                                    && type != typeof(DynamicObject)
                                )
                                {
                                    results.Add(dataDescription.Name);
                                }
                            }
                        }
                    }
                }

                //1.2 Lets get [methods]
                if (nodes.Length == 2 && nodes.FirstOrDefault() == ROOT)
                {
                    results.Add(METHOD_SUB);
                }

                //1.3 they clicked [methods] lets add all the steps that work for the selected data input
                if (nodes.Length >= 2 && nodes.FirstOrDefault() == ROOT)
                {
                    foreach (FlowStepToolboxInformation info in this.FindMatchingSteps(nodes, flowId, folderId))
                    {
                        // The +2 accounts for the root and data name, which are not held in
                        // StepNode. Only steps deeper than the current level add a sub-folder,
                        // namely the path element at this depth.
                        if (info.StepNode.Length + 2 > nodes.Length)
                        {
                            if (!results.Contains(info.StepNode[nodes.Length - 2]))
                            {
                                results.Add(info.StepNode[nodes.Length - 2]);
                            }
                        }
                    }
                }
            }

            return results.ToArray();
        }


        private FlowStepToolboxInformation[] FindMatchingSteps(String[] nodes, String flowId, String folderId)
        {
        
            List<FlowStepToolboxInformation> results = new List<FlowStepToolboxInformation>();

            string dataName = nodes[1];
            if (FlowEditService.flowSessionId != null)
            {
                var dataDescription = FlowUtilities.GetAllFlowDataDescriptions(FlowEditService.GetFlowFromSession(FlowEditService.flowSessionId, true)).FirstOrDefault(d => d.Name == dataName);
                if (dataDescription != null)
                {
                    foreach (var flowStepToolboxInformation in otherFactory.GetStepsInformationForDataDescription(dataDescription, flowId, folderId))
                    {
                        if (IsMatch(nodes, flowStepToolboxInformation.StepNode))
                        {
                            results.Add(flowStepToolboxInformation);
                        }
                    }
                }
            }
            return results.ToArray();
        }

        private bool IsMatch(String[] nodes, String[] stepStepNode)
        {
            // Step paths are relative to [Methods]. Prefixing the root and data name lets them be
            // compared directly with the full toolbox path.
            stepStepNode = (new string[] { ROOT, nodes[1] }).Concat(stepStepNode).ToArray();
            if (nodes.Length > stepStepNode.Length)
            {
                return false;
            }
            
            if (nodes.Length < stepStepNode.Length)
            {
                // A shorter toolbox path matches any step whose path starts with it, so folders
                // part way down still match.
                stepStepNode = stepStepNode.Take(nodes.Length).ToArray();
            }

            return ArrayUtilities.ArraysMatch(nodes, stepStepNode);
        }

        // Valid output, passed to the user on the Toolbox
        // for creating. Ends up being the Name, Bitmap, etc for Toolbox and Designer steps.
        // Nodes here REPRESENT the heirarchy path that the user went through in the toolbox:
        // nodes[0] = "Root"
        // nodes[1] = "SubCategory"
        // ->....
        // nodes[nodes.Length-1] = Step Name (like InvokeProcess)
        // -- used basically 95% of the time by toolbox factories
        public override FlowStepToolboxInformation[] GetStepsInformation(String[] nodes, String flowId, String folderId)
        {
            List<FlowStepToolboxInformation> results = new List<FlowStepToolboxInformation>();

            if (FlowEditService.flowSessionId != null)
            {
                if (ArrayUtilities.IsNotEmpty(nodes) && nodes.FirstOrDefault() == ROOT && nodes.LastOrDefault() == METHOD_SUB && nodes.Length == 3)
                {
                    var dataDescription = FlowUtilities.GetAllFlowDataDescriptions(FlowEditService.GetFlowFromSession(FlowEditService.flowSessionId, true)).FirstOrDefault(d => d.Name == nodes[1]);
                    if (dataDescription != null)
                    {
                        results.AddRange(this.GetStepsInformationForDataDescription(dataDescription, flowId, folderId) ?? new FlowStepToolboxInformation[0]);
                    }
                    // Every returned step is given the clicked path, so it appears directly under
                    // [Methods] for this data item. Copies are returned so the cached infos keep
                    // their own paths; the AnchorDataPath is reset to the clicked data item.
                    results = results.Select(o => new FlowStepToolboxInformation(o.Label, nodes, o.StepId) { AdditionalData = o.AdditionalData, Image = o.Image }).ToList();
                    results.ForEach(o => { if (o.AdditionalData != null) o.AdditionalData.AnchorDataPath = nodes[1]; });
                    
                }
                
                // Deeper paths come from overload sub-folders. The AnchorDataPath is reset to the
                // clicked data item because cached infos may carry another item's name.
                if (ArrayUtilities.IsNotEmpty(nodes) && nodes.FirstOrDefault() == ROOT && nodes.Length >= 3 && nodes[2] != METHOD_SUB)
                {

                    foreach (var stepInfo in FindMatchingSteps(nodes, flowId, folderId))
                    {
                        // Only steps whose full path ends exactly at this level are shown here.
                        if (stepInfo.StepNode.Length + 2 == nodes.Length)
                        {
                            if (stepInfo.AdditionalData == null)
                            {
                                stepInfo.AdditionalData = new StepCreationInfo();
                            }
                            stepInfo.AdditionalData.AnchorDataPath = nodes[1];
                            results.Add(stepInfo);
                        }
                    }
                }
            }
            return results.ToArray();
        }

        // What is actually created based on user crukkin' around on the toolbox, this is
        // what's inited. becareful with super magic, cause this is what's getting ran. the
        // name and stuff is just setting the step node name in the flow
        public override IFlowEntity CreateStep(String[] nodes, String stepId, StepCreationInfo additionalInfo)
        {
            // Only paths of length three, from the root through the data item to [Methods], create
            // a step.
            if (nodes.Length == 3 && nodes.FirstOrDefault() == ROOT)
            {
                // The stepId is expected in the four-part form built in
                // GetStepsInformationForDataDescription. Part 1 is the type name and parts 2 and 3
                // are the method name and the parameter text.
                var stepIds = stepId.Split('|');
                if (stepIds.Length != 4)
                {
                    return null;
                }
                else
                {
                    var dataType = TypeUtilities.FindTypeByFullName(stepIds[1], true);
                    var step = new InvokeMethodOnDataMemberStep(dataType, stepIds[2], stepIds[3]);
                    return step;
                }
            }
            else
            {
                return null;
            }
        }

        public override FlowStepToolboxInformation[] SearchSteps(string flowId, string folderId, string searchString, int maxRecords)
        {
            return new FlowStepToolboxInformation[0];
        }

        //cache of the info, key is the type name + if its a list
        private static ConcurrentDictionary<String, FlowStepToolboxInformation[]> infoForType = new ConcurrentDictionary<String, FlowStepToolboxInformation[]>();

        public override FlowStepToolboxInformation[] GetStepsInformationForDataDescription(DataDescription dataDescription, String flowId, String folderId)
        {
            //get basic info about the thing we are doing this on, its type, and if its a list or not
            string typeName = dataDescription.Type.GetTypeName() + dataDescription.IsList;
            FlowStepToolboxInformation[] cachedVal;
            if (infoForType.TryGetValue(typeName, out cachedVal))
            {
                //return the known cached value, we don't need to do all that work
                return cachedVal;
            }

            //no cached value for the type, create one
            List<FlowStepToolboxInformation> results = new List<FlowStepToolboxInformation>();
            //is list is true, you cant use methods on a CollectionData, so no methods for you

            {
                var type = TypeUtilities.FindTypeByFullName(dataDescription.Type.GetTypeName(), true);
                if (!dataDescription.IsList && type != null)
                {
                    //holy cow, ok we are going to hav to loop throuh all the methods on this data type, and add all the steps that will work with it
                    var methods = type.GetMethods();

                    // Sorting by name keeps the toolbox order stable and puts overloads next to
                    // each other.
                    Array.Sort(methods, (x, methodInfo) => { return String.Compare(x.Name, methodInfo.Name, StringComparison.CurrentCulture); });

                    foreach (var method in methods)
                    {
                        //ok there are definetly some methods we can never hook to
                        if (method.GetCustomAttribute<DoNotAllowMethodInvoke>() != null)
                        {
                            continue;
                        }
                        // Out parameters have no way to hand their value back into the flow, so
                        // such methods are left out.
                        if (method.GetParameters().Any(sss => sss.IsOut))
                        {
                            continue;
                        }
                        // A parameter whose inner type is open generic, generic, an interface or
                        // object has no concrete type to map flow data onto, so the method is
                        // dropped.
                        if (method.GetParameters().Any(sss => sss.ParameterType.GetInnerType().IsGenericParameter || sss.ParameterType.GetInnerType().IsGenericType || sss.ParameterType.GetInnerType().IsInterface || sss.ParameterType.GetInnerType() == typeof(object)))
                        {
                            continue;
                        }
                        if (method.ReturnType != null && (method.ReturnType.GetInnerType().IsGenericParameter || method.ReturnType.GetInnerType().IsGenericType || method.ReturnType.GetInnerType().IsInterface || method.ReturnType.GetInnerType() == typeof(object)))
                        {
                            continue;
                        }
                        if (!method.IsPublic || method.ReturnType == typeof(System.Type))
                        {
                            continue;
                        }
                        if (method.GetParameters().Any(sss => sss.ParameterType.IsArray && sss.ParameterType.GetElementType().IsArray)) //is there any params that are a 2d array?
                        {
                            continue;
                        }

                        if (method.Name.StartsWith("get_") || method.Name.StartsWith("set_") || method.Name == "ToString" || method.Name == "GetHashCode" || method.Name == "Equals")
                        {
                            //dont allow getters and setters, users would use the stuff on the data in flow instead
                            //ToString, GetHasCode, Equals provides no value
                            continue;
                        }
                        // Two variants are built here. When the method changes the target, the
                        // step also gets an output path and a "Done" outcome, so the changed
                        // object can be wired on.
                        if (InvokeMethodOnDataMemberStep.ShouldReturnChangedVal(method, type))
                        {
                            results.Add(new FlowStepToolboxInformation(method.Name + "(" + InvokeMethodOnDataMemberStep.ParmTypesToString(method.GetParameters(), true) + ")",
                                new string[] { METHOD_SUB },
                                "DataMethod" + "|" + type.FullName + "|" + method.Name + "|" + InvokeMethodOnDataMemberStep.ParmTypesToString(method.GetParameters(), false))
                            {
                                AdditionalData = new StepCreationInfo()
                                {
                                    AnchorDataPath = dataDescription.Name,
                                    AnchorDataName = "OnObject", //general name of the input port
                                    AnchorDataOutputPath = "ChangedTargetObject",
                                    AnchorDataOutcomeName = "Done",
                                    PrependPathToStepName = true,
                                    DefaultName = method.Name
                                }
                            });
                        }
                        else
                        {
                            results.Add(new FlowStepToolboxInformation(method.Name + "(" + InvokeMethodOnDataMemberStep.ParmTypesToString(method.GetParameters(), true) + ")",
                                new string[] { METHOD_SUB },
                                "DataMethod" + "|" + type.FullName + "|" + method.Name + "|" + InvokeMethodOnDataMemberStep.ParmTypesToString(method.GetParameters(), false))
                            {
                                AdditionalData = new StepCreationInfo()
                                {
                                    AnchorDataPath = dataDescription.Name,
                                    AnchorDataName = "OnObject", //general name of the input port
                                    PrependPathToStepName = true,
                                    DefaultName = method.Name
                                }
                            });
                        }
                    }
                }
            }

            //cache the info
            infoForType[typeName] = results.ToArray();


            //before we return, we need to see if there are duplicate og method names, which happens with overloads
            // if there are dupes of a simple method name, we add the params to the namespace of it 
            List<String> duplicateNames = results
                .GroupBy(x => x.StepId.Split('|')[2]) //parts of step id: kind(0)|type(1)|methodname(2)|params(3)
                .Where(g => g.Count() > 1)
                .Select(y => y.Key)
                .ToList();

            foreach (var info in results)
            {
                String simpleMethodName = info.StepId.Split('|')[2];
                if (duplicateNames.Contains(simpleMethodName))
                {
                    info.StepNode = info.StepNode.Concat(new string[] { simpleMethodName }).ToArray();
                }
            }

            return results.ToArray();
        }

        public override FlowStepToolboxInformation[] GetFavoriteSteps(String flowId, String folderId)
        {
            return new FlowStepToolboxInformation[0];
        }
    }
}
