/*
 * Supports merging two objects into a resulting object, working on their properties through
 * reflection. GetMergeEditorModel wraps three objects in ReflectionContextProvider instances: the
 * object to keep, a fresh copy of it and the object to delete. It registers each one to get a
 * context id, and GetProviderChild describes each one as a node tree. Later calls reach those
 * objects only through their context ids. RegisterContextProviderForProperty opens a nested
 * context on one property, CopyPropertyValueFromOneContextToAnother moves a value or list element
 * between contexts, and SetNullValueToProperty clears a value or removes a list element. Every id
 * lookup is cast to ReflectionContextProvider, so the ids must come from registrations of that
 * type.
 */
using System;
using System.Collections.Generic;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ContextData;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities.Data;
using System.Linq;

namespace TorveNor.ServiceLayer.Services.MergeEditor
{
    [AutoRegisterService("MergeEditorService", typeof(IMergeEditorService))]
    [ExcludeFromFlowStepFactory]
    public class MergeEditorService : IMergeEditorService
    {
        public MergeEditorService()
        {

        }
        /// <summary>
        /// Resolved through ServicesHolder, with a factory that creates a new service.
        /// </summary>
        public static IMergeEditorService Instance =>
            TorveNor.Utilities.ServicesHolder.GetService<IMergeEditorService>(() => new MergeEditorService());

        /// <summary>
        /// Creates a provider over the property propertyName of the parent context's target,
        /// registers it and returns the new context id. For a list update it first makes sure the
        /// list has a slot at index. An index past the end is clamped to the length, and when the
        /// index equals the length an empty string element is inserted there. For example, length 3
        /// and index 7 give index 3, and since 2 &lt; 3 an element is inserted at 3. Index 1
        /// inserts nothing. A null list value skips this step.
        /// </summary>
        public string RegisterContextProviderForProperty(AbstractUserContext context, string parentContextId,string propertyName,string[] propertyPath,bool isListValueUpdate,int index)
        {
            ReflectionContextProvider parentProvider = ContextProviderRegistration.Get(parentContextId) as ReflectionContextProvider;
            var parentPropertyValue = parentProvider.Target;
            ReflectionContextProvider provider;
            try
            {
                provider = new ReflectionContextProvider(parentPropertyValue, propertyName);
                if (isListValueUpdate)
                {
                    // The list length is read through the parent provider at propertyPath, while
                    // any insert goes through the new provider at that same path.
                    var value = parentProvider.GetValue(propertyPath);
                    if (value != null)
                    {
                        if (((Array)value).Length < index)
                        {
                            index = ((Array)value).Length;
                        }
                        if (((Array)value).Length-1 < index)
                        {
                            provider.InsertValue(propertyPath, index, "");
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // Any failure while building the provider or inserting the element reaches the
                // caller only as this generic business-rule message.
                throw new BusinessRuleException("Unable to open property editor.");
            }
            return ContextProviderRegistration.RegisterContext(provider);
        }

        /// <summary>
        /// Reads one value from the source context (a list element at index, or the whole value)
        /// and writes it at the same path in the target context. If the value read is null, it
        /// returns false and changes nothing. For a list target the index is clamped to the
        /// target's length, or set to 0 when the target list is null. If SetValue throws at that
        /// index, an empty element is inserted and the value is written at the index InsertValue
        /// returns. For example, copying source element 2 into a target of length 1 makes the index
        /// 1 before the write.
        /// </summary>
        public bool CopyPropertyValueFromOneContextToAnother(AbstractUserContext context, string copyFromContextId,
            string copyToContextId, string[] propertyPath, bool isListValueUpdate, int index)
        {
            ReflectionContextProvider copyFromContextProvider = ContextProviderRegistration.Get(copyFromContextId) as ReflectionContextProvider;
            object valueToCopy = null;
            if (isListValueUpdate)
            {
                valueToCopy = copyFromContextProvider.GetValue(propertyPath, index);
            }
            else
            {
                valueToCopy = copyFromContextProvider.GetValue(propertyPath);
            }

            if (valueToCopy != null)
            {
                ReflectionContextProvider copyToContextProvider = ContextProviderRegistration.Get(copyToContextId) as ReflectionContextProvider;
                if (isListValueUpdate)
                {
                    var value = copyToContextProvider.GetValue(propertyPath);
                    if (value != null)
                    {
                        if (((Array)value).Length < index)
                        {
                            index = ((Array)value).Length;
                        }
                    }
                    else
                    {
                        index = 0;
                    }
                    try
                    {
                        copyToContextProvider.SetValue(propertyPath, index, valueToCopy);
                    }
                    catch (Exception ex)
                    {
                        // The second write uses the index that InsertValue returns rather than the
                        // requested one.
                        var newIndex = copyToContextProvider.InsertValue(propertyPath, index, "");
                        copyToContextProvider.SetValue(propertyPath, newIndex, valueToCopy);
                    }
                }
                else
                {
                    copyToContextProvider.SetValue(propertyPath, valueToCopy);
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Clears a value. For a list update it removes the element at index, first moving an index
        /// at or past the end to the last position: length 2 and index 5 remove element 1. For a
        /// plain property it sets null. A null list changes nothing but still returns true, and any
        /// exception, including a failed context lookup, returns false.
        /// </summary>
        public bool SetNullValueToProperty(AbstractUserContext context, string contextId, string[] propertyPath,bool isListValueUpdate,int index)
        {
            try
            {
                ReflectionContextProvider provider = ContextProviderRegistration.Get(contextId) as ReflectionContextProvider;
                if (isListValueUpdate)
                {
                    var value = provider.GetValue(propertyPath);
                    if (value != null)
                    {
                        if (((Array)value).Length <= index)
                        {
                            index = ((Array)value).Length - 1;
                        }
                        provider.RemoveValue(propertyPath, index);
                    }
                }
                else
                {
                    provider.SetValue(propertyPath, null);
                }
                return true;
            }
            catch (Exception ex)
            {
                return false;
            }
        }

        /// <summary>
        /// Creates a new CommonActionService on each call and passes the action name and isSwitched
        /// to it unchanged.
        /// </summary>
        public MergeEditorModel SwitchMergeEditorOjects(AbstractUserContext context,string mergeEditActionUniqueName, bool isSwitched)
        {
            CommonActionService actionService = new CommonActionService();
            return actionService.RegisterMergeEditorsObjectActionContextID(context, mergeEditActionUniqueName, isSwitched);
        }

        /// <summary>
        /// Wraps the target of a registered context in a DataPair named "Target".
        /// </summary>
        public DataPair GetTargetByContextId(AbstractUserContext context, string contextId)
        {
            ReflectionContextProvider provider = ContextProviderRegistration.Get(contextId) as ReflectionContextProvider;
            object target = provider.Target;
            DataPair dataPair = new DataPair()
            {
                Name = "Target",
                OutputValue = target
            };
            return dataPair;
        }

        /// <summary>
        /// Turns a provider's root nodes into a tree at most three levels deep. A root
        /// ContextPropertyNode becomes a leaf that holds its value. A root ContextCategoryNode
        /// becomes a node carrying only its Path and Children, where the children are that
        /// category's nodes with their values and display strings. Any other root node type yields
        /// a node with only Path set. Null root nodes give an empty array.
        /// </summary>
        public MergeEditorNode[] GetProviderChild(IContextProvider provider)
        {
            MergeEditorNode[] result = new MergeEditorNode[0];

            ContextNode[] nodes = provider.GetRootNodes();            
            if (nodes != null)
            {
                var length = nodes.Length;
                result = new MergeEditorNode[length];

                for (int i = 0; i < length; i++)
                {                    
                    MergeEditorNode node = new MergeEditorNode();
                    // Builds a one-element path from the root node's name. Concatenating onto an
                    // empty array gives the same result as new[] { name }.
                    string[] nameValues = new string[] { }.Concat(new string[] { nodes[i].Name }).ToArray();
                    MergeEditorNode childNode = new MergeEditorNode
                    {
                        Name = nodes[i].Name,
                        Index = nodes[i].Index,
                        HasChild = true,
                        Level = 0,
                    };
                    node.Path = nameValues;
                    if (nodes[i] is ContextPropertyNode)
                    {
                        childNode.HasChild = false;
                        childNode.NameValue = new DataPair
                        {
                            Name = nodes[i].Name,
                            OutputValue = provider.GetValue(nameValues)
                        };
                        node = childNode;
                    }
                    else if (nodes[i] is ContextCategoryNode)
                    {

                            // Each child is cast to ContextPropertyNode below, so every child of a
                            // category must be of that type or the cast throws.
                            ContextNode[] children = provider.GetChildrenNodes(nameValues);
                        if (children != null)
                        {
                            int length1 = children.Length;
                            node.Children = new MergeEditorNode[length1];
                            for (int j = 0; j < length1; j++)
                            {
                                MergeEditorNode child = new MergeEditorNode
                                {
                                    Name = children[j].Name,
                                    Index = children[j].Index,
                                    Level = 1,
                                    Path = nameValues.Concat(new string[] { children[j].Name }).ToArray(),
                                    ContextPropertyNode = (ContextPropertyNode)children[j]
                                };
                                // Child values are read with a two-part path: the category name,
                                // then the property name.
                                var value = provider.GetValue(child.Path);
                                if (value != null)
                                {
                                    // An array gets one level-2 node per element, named like
                                    // "Items_0", "Items_1", with the element's position as Index.
                                    // All of these nodes share the parent's Path, so Index is what
                                    // tells the elements apart.
                                    if (value.GetType().IsArray)
                                    {

                                        child.HasChild = true;
                                        child.IsList = true;
                                        child.ListDataCount = ((Array)value).Length;
                                        List<MergeEditorNode> listNodeChildren = new List<MergeEditorNode>();
                                        for (int index = 0; index < child.ListDataCount; index++)
                                        {
                                            MergeEditorNode listDataNode = new MergeEditorNode
                                            {
                                                Name = String.Format("{0}_{1}", children[j].Name, index),
                                                Index = index,
                                                HasChild = false,
                                                Level = 2,
                                                Path = nameValues.Concat(new string[] { children[j].Name }).ToArray(),
                                                ContextPropertyNode = (ContextPropertyNode)children[j],                                                
                                            };
                                            // Elements that implement IMergable are shown through
                                            // GetString(). All other elements are shown through
                                            // ToString().
                                            var listValue = ((Array)value).GetValue(index) as IMergable;
                                            if (listValue != null)
                                            {
                                                listDataNode.DisplayValueString = listValue.GetString();
                                            }
                                            else
                                            {
                                                // A null element in the array shows as an empty
                                                // string here.
                                                listDataNode.DisplayValueString = ((Array)value).GetValue(index)?.ToString() ?? String.Empty;
                                            }

                                            listDataNode.NameValue = new DataPair()
                                            {
                                                Name = String.Format("{0}_{1}", children[j].Name, index),
                                                OutputValue = ((Array)value).GetValue(index)
                                            };
                                            listNodeChildren.Add(listDataNode);
                                        }
                                        child.Children = listNodeChildren.ToArray();
                                    }
                                    // The array node itself also gets a display string, from
                                    // IMergable or ToString as for any other value.
                                    var valueString = value as IMergable;
                                    if(valueString != null)
                                    {
                                        child.DisplayValueString = valueString.GetString();
                                    }
                                    else
                                    {
                                        child.DisplayValueString = value.ToString();
                                    }
                                    // A value whose type namespace does not start with "System" is
                                    // flagged as complex, so a string, int or string[] is not
                                    // flagged. A type in the global namespace has a null namespace
                                    // and is not flagged either.
                                    var nameSpace = value.GetType().Namespace;
                                    if(nameSpace != null && !nameSpace.StartsWith("System"))
                                    {
                                        child.IsComplexType = true;
                                    }
                                }
                                // NameValue is set even when the value is null, so a null property
                                // still appears with a null OutputValue.
                                child.NameValue = new DataPair()
                                {
                                    Name = children[j].Name,
                                    OutputValue = value
                                };
                                node.Children[j] = child;

                            }
                        }
                    }
                    result[i] = node;
                }
            }
            return result;
            
        }

        /// <summary>
        /// Decides which object is kept and which is deleted, swapping the two pairs when isSwitch
        /// is true. The kept value must have a parameterless constructor, because it is cloned
        /// through Activator.CreateInstance and CopyPropertyValues into the resulting object. A
        /// MissingMethodException becomes a BusinessRuleException. The kept object and the copy
        /// each get their own context id and node tree. Either side is skipped when its value is
        /// null, which leaves that side's ids and generators unset.
        /// </summary>
        public MergeEditorModel GetMergeEditorModel(AbstractUserContext userContext, DataPair ObjectToKeepPair, DataPair ObjectToDeletePair,bool isSwitch) {
            MergeEditorModel mergeEditorModel = new MergeEditorModel();
            object valueToKeep = null;
            object valueTodelete = null;
            if (isSwitch)
            {
                valueTodelete = ObjectToKeepPair.OutputValue;
                valueToKeep = ObjectToDeletePair.OutputValue;
            }
            else
            {
                valueToKeep = ObjectToKeepPair.OutputValue;
                valueTodelete = ObjectToDeletePair.OutputValue;
            }
            // SetCreatedValues receives both values after any swap and before the null checks, so
            // it is called even when one or both values are null.
            mergeEditorModel.SetCreatedValues(valueToKeep,valueTodelete);
            if (valueToKeep != null)
            {
                mergeEditorModel.Type = valueToKeep.GetType().ToString();

                try
                {
                    // The copy, not valueToKeep, backs the resulting-object context, so edits made
                    // through ContextIdResultingObject land on the copy.
                    object copy = Activator.CreateInstance(valueToKeep.GetType());
                    mergeEditorModel.CopyPropertyValues(valueToKeep, copy);
                    IContextProvider ProviderToKeep = new ReflectionContextProvider(valueToKeep);
                    mergeEditorModel.ContextIdObjectToKeep = ContextProviderRegistration.RegisterContext(ProviderToKeep);
                    mergeEditorModel.ObjectToKeepGenerator = this.GetProviderChild(ProviderToKeep);
                    IContextProvider ProviderResult = new ReflectionContextProvider(copy);
                    mergeEditorModel.ContextIdResultingObject = ContextProviderRegistration.RegisterContext(ProviderResult);
                    mergeEditorModel.ResultingObjectGenerator = this.GetProviderChild(ProviderResult);
                }
                catch (MissingMethodException ex)
                {
                    throw new BusinessRuleException("You can not use this type of object with merge editor,as it doesn't have parameterless constructor");
                }



            }
            if (valueTodelete != null)
            {
                // The object to delete is registered as is, with no copy, and gets its own context
                // id and tree.
                IContextProvider ProviderToDelete = new ReflectionContextProvider(valueTodelete);
                mergeEditorModel.ContextIdObjectToDelete = ContextProviderRegistration.RegisterContext(ProviderToDelete);
                mergeEditorModel.ObjectToDeleteGenerator = this.GetProviderChild(ProviderToDelete);
            }

            return mergeEditorModel;


        }

        /// <summary>
        /// Returns the IMergable string for mergeable values and ToString for any other value. A
        /// null OutputValue gives an empty string.
        /// </summary>
        public string GetObjectString(AbstractUserContext userContext, DataPair ObjectPair)
        {
            if (ObjectPair.OutputValue != null)
            {
                IMergable val = ObjectPair.OutputValue as IMergable;
                if (val != null)
                {
                    return val.GetString();
                }

                return ObjectPair.OutputValue.ToString();
            }
            return String.Empty;
        }
    }
}
