using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Collections.Concurrent;
using TorveNor.Design.Properties;

namespace TorveNor.Design.Form
{
    /// <summary>
    /// Base layout payload from the designer. KnownType lets the data contract serializer accept
    /// creation and move subclasses wherever this base type is declared.
    /// </summary>
    [DataContract]
    [KnownType(typeof(FormComponentCreationInfo))]
    [KnownType(typeof(FormComponentMoveInfo))]
    public class FormComponentInfo
    {
        [DataMember]
        public String ComponentId { get; set; }
        [DataMember]
        public String ParentId { get; set; }
        [DataMember]
        public double Left { get; set; }
        [DataMember]
        public double Top { get; set; }
        [DataMember]
        public double Width { get; set; }
        [DataMember]
        public double Height { get; set; }
        [DataMember]
        public int Row { get; set; }
        [DataMember]
        public int RowSpan { get; set; }
        [DataMember]
        public int Column { get; set; }
        [DataMember]
        public int ColSpan { get; set; }
        [DataMember]
        public CreationAnchorPoint AnchorPoint { get; set; }
        [DataMember]
        public bool IsNewRow { get; set; }
        [DataMember]
        public int PanelIndex { get; set; }
        [DataMember]
        public String TabId { get; set; }

        public FormComponentInfo() 
        { }
    }

    [DataContract]
    public class FormComponentCreationInfo : FormComponentInfo
    {
        [DataMember]
        public FormToolboxInformation ToolboxInformation { get; set; }
    }


    [DataContract]
    public class FormComponentMoveInfo : FormComponentInfo
    {
        [DataMember]
        public String NewParentId { get; set; }
    }

    [DataContract]
    public class ResponsiveFormComponentInfo : FormComponentInfo
    {
        [DataMember]
        public double SectionMinWidth { get; set; }
        [DataMember]
        public double SectionHeight { get; set; }
        [DataMember]
        public bool IsFullWidth { get; set; }
    }


    [DataContract]
    public class FormComponentInstanceInfo
    {
        [DataMember]
        public double Width { get; set; }
        [DataMember]
        public double Height { get; set; }

        /// <summary>
        /// Returns a new object on each call, so a caller changing the size does not affect the
        /// fallback used elsewhere.
        /// </summary>
        public static FormComponentInstanceInfo Default => new FormComponentInstanceInfo()
        {
            Width = 200,
            Height = 200
        };
    }

    /// <summary>
    /// Process-wide cache of each component's requested size, shared across sessions for the life
    /// of the process.
    /// </summary>
    public class FormComponentInstanceInfoHolder
    {
        // the key is the toolbox info's class name, which is unique per plugin
        static ConcurrentDictionary<String, FormComponentInstanceInfo> instanceDictionary = new ConcurrentDictionary<String, FormComponentInstanceInfo>();

        /// <summary>
        /// This method retrieves the instance info for a toolbox component from a static dictionary.  If the component has not been instantiated yet, a session is retrieved from the sessionid
        /// which is passed in, and the instance is created under that session.  The width and height of the instance are placed in the dictionary, and used to size future instances of the 
        /// component in the form designer.
        /// </summary>
        /// <param name="toolboxInfo"></param>
        /// <param name="sessionId"></param>
        /// <returns></returns>
        public static FormComponentInstanceInfo GetInstanceInfo(FormToolboxInformation toolboxInfo, string sessionId = null)
        {
            // Only a non-empty class name can be cached. Without one, a component is still created
            // when a session id is given, but the size is not cached.
            if (!string.IsNullOrEmpty(toolboxInfo.ClassName))
            {
                // ContainsKey followed by the indexer is not atomic. Two concurrent first calls
                // may both create a component; the last write wins, and the values are the same
                // kind of data.
                if (instanceDictionary.ContainsKey(toolboxInfo.ClassName))
                {
                    return instanceDictionary[toolboxInfo.ClassName];
                }
                else
                {
                    // an instance of the component is added to the session here, so that it will not need to be created if this method is called again
                    NorbeTix.UI.Forms.IFormComponent instance = FormDesignerService.CreateFormComponent(toolboxInfo, sessionId);

                    // A null instance is not cached, so creation is tried again on the next call
                    // and the 200 by 200 default is returned meanwhile.
                    if (instance != null) 
                    {
                        var instanceInfo = new FormComponentInstanceInfo()
                        {
                            Width = instance.RequestedWidth,
                            Height = instance.RequestedHeight
                        };

                        instanceDictionary[toolboxInfo.ClassName] = instanceInfo;
                        return instanceInfo;
                    }
                }
            }
            // for scenarios in which the session id is needed still
            else if (!string.IsNullOrEmpty(sessionId))
            {
                // an instance of the component is added to the session here, so that it will not need to be created if this method is called again
                NorbeTix.UI.Forms.IFormComponent instance = FormDesignerService.CreateFormComponent(toolboxInfo, sessionId);

                if (instance != null)
                {
                    var instanceInfo = new FormComponentInstanceInfo()
                    {
                        Width = instance.RequestedWidth,
                        Height = instance.RequestedHeight
                    };

                    return instanceInfo;
                }
            }

            return FormComponentInstanceInfo.Default;
        }

        /// <summary>
        /// A wrapper for GetInstanceInfo, which sets the returned Width and Height to the supplied toolboxinfo.
        /// </summary>
        /// <param name="toolboxInfo"></param>
        /// <param name="sessionId"></param>
        public static FormToolboxInformation SetInstanceInfo(FormToolboxInformation toolboxInfo, string sessionId = null)
        {
            // Changes the passed object in place and returns that same object for chaining.
            toolboxInfo.InstanceInfo = GetInstanceInfo(toolboxInfo, sessionId);
            
            return toolboxInfo;
        }
    }

    [DataContract]
    public class FormComponentEditorInformation: EditorInformation
    {
        [DataMember]
        public string FormId { get; set; }

        [DataMember]
        public string ComponentId { get; set; }
    }
}
