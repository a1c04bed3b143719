using System;
using System.Collections.Generic;
using System.Linq;
using NorbeTix.UI.Core.FormDesignerModel;
using NorbeTix.UI.Forms;
using TorveNor.ComponentData;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Flow.Service;
using TorveNor.Design.Flow.Service.Edit;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;

namespace TorveNor.Design.Form
{
    /// <summary>
    /// The server side of one form or page designer session: the surface being edited, the tree
    /// of its elements the designer shows, the undo (roll back) and redo (roll forward) points,
    /// the tab order of the components and the data the toolbox offers for binding (the form's
    /// input data and, when the form is edited from a flow step, the flow data at that step).
    /// </summary>
    public class FormDesignerInfo
    {
        /// <summary>
        /// Toolbox nodes of the data the form can bind to. A toolbox path is the node names joined
        /// with PATH_SEPARATOR, for example "Form Data/Customer/Address".
        /// </summary>
        public const string FORM_DATA_NODE = "Form Data";
        public const string FLOW_DATA_NODE = "Flow Data";
        public const string FLOW_MANAGED_DATA_NODE = "Flow Managed Data";
        public const char PATH_SEPARATOR = '/';

        /// <summary>
        /// Flow managed data is bound under this data name prefix on the form.
        /// </summary>
        public const string FLOW_MANAGED_DATA_PREFIX = "Flow";

        private const int MAX_ROLLBACK_POINTS = 50;

        private readonly List<KeyValuePair<string, byte[]>> rollBackPoints = new List<KeyValuePair<string, byte[]>>();
        private readonly List<KeyValuePair<string, byte[]>> rollForwardPoints = new List<KeyValuePair<string, byte[]>>();
        private readonly string flowSessionId;
        private readonly string flowStepId;
        private readonly string behaviorType;
        private FormSessionInfo formSessionInfo;

        // The surface as loaded, which rolling back the first change returns to.
        private byte[] loadedSnapshot;

        public FormDesignerInfo(string elementId, ElementType elementType, string subElementType, string folderId,
            string flowSessionId, string flowStepId, string behaviorType)
        {
            this.SessionId = Guid.NewGuid().ToString();
            this.ElementId = elementId;
            this.ElementType = elementType;
            this.SubElementType = subElementType;
            this.FolderId = folderId;
            this.flowSessionId = flowSessionId;
            this.flowStepId = flowStepId;
            this.behaviorType = behaviorType;
            this.Elements = new FormElementInfo[0];
        }

        public string SessionId { get; private set; }

        /// <summary>
        /// The registration id of the form or page.
        /// </summary>
        public string ElementId { get; private set; }

        public ElementType ElementType { get; private set; }

        public string SubElementType { get; private set; }

        public string FolderId { get; private set; }

        public FormSurface Surface { get; private set; }

        /// <summary>
        /// The element tree, root container first; rebuilt by RefreshDesigner.
        /// </summary>
        public FormElementInfo[] Elements { get; private set; }

        /// <summary>
        /// What the designer client is sent when the session opens or is refreshed.
        /// </summary>
        public FormDesignInfo FormDesingInfo { get; private set; }

        /// <summary>
        /// The kind of toolbox elements the designer offers: page parts for pages, form controls
        /// otherwise.
        /// </summary>
        public ElementType ToolboxElementType
        {
            get { return this.ElementType == ElementType.Page ? ElementType.PageElement : ElementType.FormElement; }
        }

        /// <summary>
        /// The designer information (layout of the design surface) kept with the form.
        /// </summary>
        public DesignerInfo DesignerInfo
        {
            get { return this.Surface?.DesignerInfo; }
            set
            {
                if (this.Surface != null)
                    this.Surface.DesignerInfo = value;
            }
        }

        #region Surface

        /// <summary>
        /// Reads the surface from the registration (a new one when it holds none), opens the
        /// design time form session over it and builds the element tree.
        /// </summary>
        public void LoadSurface(FormDesignerService service)
        {
            ElementRegistration registration = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), this.ElementId, false);
            byte[] data = registration != null && registration.HasConfiguratonData ? registration.GetData(false) : null;
            this.Surface = data.ReadSurface(this.ElementId, true, true);
            this.Surface.IsDesignTime = true;

            this.formSessionInfo = new FormSessionInfo(this.ElementId);
            this.formSessionInfo.UpdateSurface(this.Surface);
            FormService.GetFormInfoCache()[this.formSessionInfo.FormSessionInfoID] = this.formSessionInfo;

            this.rollBackPoints.Clear();
            this.rollForwardPoints.Clear();
            this.loadedSnapshot = this.GetSurface();
            this.RefreshDesigner();
        }

        /// <summary>
        /// Stores the surface (with the preview image, if one is given) in its registration.
        /// </summary>
        public void SaveSurface(AbstractUserContext userContext, FormDesignerService service, byte[] preview)
        {
            ElementRegistration registration = ConfigurationStorageService.GetInternal(userContext, this.ElementId, false);
            if (registration == null)
                throw new LoggedException(string.Format("ElementRegistration '{0}' was not found", this.ElementId));
            this.Surface.SaveSurface(registration, preview);
        }

        public byte[] GetSurface()
        {
            return this.Surface?.WriteSurface();
        }

        /// <summary>
        /// Rebuilds the element tree and the design info from the surface.
        /// </summary>
        public void RefreshDesigner()
        {
            List<FormElementInfo> elements = new List<FormElementInfo>();
            if (this.Surface?.RootContainer != null)
                elements.Add(this.BuildElementInfo(this.Surface.RootContainer, null, true));
            this.Elements = elements.ToArray();

            if (this.formSessionInfo != null)
                this.formSessionInfo.UpdateSurface(this.Surface);

            this.FormDesingInfo = new FormDesignInfo()
            {
                SessionId = this.SessionId,
                FormElements = this.Elements,
                PromptDisplayData = this.Surface == null ? null : new DesignerPromptDisplayData(this.Surface),
                HasFlowData = !string.IsNullOrEmpty(this.flowSessionId) && !string.IsNullOrEmpty(this.flowStepId),
                FormSessionInfoId = this.formSessionInfo?.FormSessionInfoID,
                ControlData = this.formSessionInfo?.GetControlsData(true)
            };
        }

        private FormElementInfo BuildElementInfo(IFormComponent component, string parentId, bool isRoot)
        {
            IFormContainer container = component as IFormContainer;
            FormElementInfo info = new FormElementInfo()
            {
                Id = component.ComponentId,
                ParentId = parentId,
                Name = component.ComponentName,
                TypeName = component.GetType().FullName,
                IsRootContainer = isRoot,
                DesignerWidth = component.RequestedWidth,
                DesignerHeight = component.RequestedHeight,
                TabOrder = component.TabOrder,
                RespectTabbing = component.RespectTabbing,
                IsContainer = component is IFormContainerEx,
                IsNonRemovable = isRoot,
                Component = component
            };

            ValidationIssue[] issues = (component as IValidationSource)?.GetValidationIssues() ?? new ValidationIssue[0];
            info.ValidationIssues = issues;
            info.HasValidationErrors = issues.Any(i => i.Level == BreakLevel.Fatal);
            info.HasValidationWarnings = issues.Any(i => i.Level != BreakLevel.Fatal);

            IFormComponent[] children = container?.Children ?? new IFormComponent[0];
            info.Children = children.Where(c => c != null).Select(c => this.BuildElementInfo(c, component.ComponentId, false)).ToArray();
            info.HasChildren = info.Children.Length > 0;
            return info;
        }

        public FormElementInfo GetFormElementById(string componentId)
        {
            if (string.IsNullOrEmpty(componentId))
                return null;
            FormElementInfo found = FindElement(this.Elements, componentId);
            if (found == null)
            {
                // The tree may be older than the last change of the surface.
                this.RefreshDesigner();
                found = FindElement(this.Elements, componentId);
            }
            return found;
        }

        private static FormElementInfo FindElement(IEnumerable<FormElementInfo> elements, string componentId)
        {
            foreach (FormElementInfo element in elements ?? new FormElementInfo[0])
            {
                if (element.Id == componentId)
                    return element;
                FormElementInfo child = FindElement(element.Children, componentId);
                if (child != null)
                    return child;
            }
            return null;
        }

        public IFormComponent GetComponentById(string componentId)
        {
            if (string.IsNullOrEmpty(componentId) || this.Surface?.RootContainer == null)
                return null;
            return this.Surface.RootContainer.EnumerateChildrenAndSelf().FirstOrDefault(c => c.ComponentId == componentId);
        }

        /// <summary>
        /// Takes the component out of its container; returns its element, or null when it is not
        /// on the surface or cannot be removed.
        /// </summary>
        public FormElementInfo RemoveComponent(string componentId)
        {
            FormElementInfo element = this.GetFormElementById(componentId);
            if (element == null || element.IsNonRemovable)
                return null;

            IFormContainerEx parent = this.GetFormElementById(element.ParentId)?.Component as IFormContainerEx;
            if (parent == null)
                return null;

            parent.RemoveChild(element.Component);
            this.Surface.SetChanged();
            this.RefreshDesigner();
            return element;
        }

        /// <summary>
        /// When a control that produces form data is added, its data joins the form's output
        /// data, so the designer's data views must be refreshed.
        /// </summary>
        public void OnFormDataProducerComponentAdded(ISilverFormDataProducer dataProducer)
        {
            this.Surface.SetChanged();
            TorveNor.ServiceLayer.Services.ClientEvents.ClientEventsService.SendEvent(this.SessionId, new FlowManagedDataChangedMessage());
        }

        #endregion

        #region Tab order

        /// <summary>
        /// Increment gives the component the tab place after the highest one on the surface; Reset
        /// takes it out of the tab order (-1) and moves the components after it up by one.
        /// </summary>
        public void SetTabOrder(string componentId, TabOrderOperation operation)
        {
            IFormComponent component = this.GetComponentById(componentId);
            if (component == null)
                return;

            IFormComponent[] others = this.GetTabbableComponents().Where(c => c != component).ToArray();
            if (operation == TabOrderOperation.Increment)
            {
                if (component.RespectTabbing)
                    component.TabOrder = others.Select(c => c.TabOrder).DefaultIfEmpty(-1).Max() + 1;
            }
            else
            {
                int removed = component.TabOrder;
                component.TabOrder = -1;
                if (removed >= 0)
                {
                    foreach (IFormComponent other in others.Where(c => c.TabOrder > removed))
                        other.TabOrder = other.TabOrder - 1;
                }
            }
        }

        /// <summary>
        /// Gives the component the tab place the designer set; returns its refreshed element.
        /// </summary>
        public FormElementInfo SetTabOrder(FormElementTabInfo tabInfo)
        {
            IFormComponent component = tabInfo == null ? null : this.GetComponentById(tabInfo.ComponentId);
            if (component == null)
                return null;

            component.TabOrder = tabInfo.TabOrder;
            this.RefreshDesigner();
            return this.GetFormElementById(tabInfo.ComponentId);
        }

        /// <summary>
        /// Set numbers the tabbable components in their current order (components without a place
        /// go last, in surface order); reset takes them all out of the tab order. Returns the
        /// refreshed elements.
        /// </summary>
        public FormElementInfo[] SetResetTabOrder(bool set)
        {
            IFormComponent[] components = this.GetTabbableComponents();
            if (set)
            {
                int order = 0;
                foreach (IFormComponent component in components.Where(c => c.TabOrder >= 0).OrderBy(c => c.TabOrder)
                    .Concat(components.Where(c => c.TabOrder < 0)).ToArray())
                {
                    component.TabOrder = order++;
                }
            }
            else
            {
                foreach (IFormComponent component in components)
                    component.TabOrder = -1;
            }
            this.RefreshDesigner();
            return this.Elements;
        }

        private IFormComponent[] GetTabbableComponents()
        {
            if (this.Surface?.RootContainer == null)
                return new IFormComponent[0];
            return this.Surface.RootContainer.EnumerateChildrenAndSelf()
                .Where(c => c != this.Surface.RootContainer && c.RespectTabbing)
                .ToArray();
        }

        #endregion

        #region Roll back and roll forward

        /// <summary>
        /// Records the surface as it is now under the message, as a point to roll back to. A new
        /// change drops the roll forward points.
        /// </summary>
        public void AddRollback(FormDesignerService service, string message)
        {
            byte[] snapshot = this.GetSurface();
            if (snapshot == null)
                return;

            this.rollBackPoints.Add(new KeyValuePair<string, byte[]>(this.GetUniquePointName(message), snapshot));
            if (this.rollBackPoints.Count > MAX_ROLLBACK_POINTS)
                this.rollBackPoints.RemoveAt(0);
            this.rollForwardPoints.Clear();
        }

        public string[] GetRollBackPoints()
        {
            return this.rollBackPoints.Select(p => p.Key).ToArray();
        }

        public string[] GetRollForwardPoints()
        {
            return this.rollForwardPoints.Select(p => p.Key).ToArray();
        }

        /// <summary>
        /// Restores the surface as it was before the named change (the state after the change
        /// before it, or the loaded surface); the undone changes become roll forward points.
        /// </summary>
        public void RollBack(FormDesignerService service, string pointName)
        {
            int index = this.rollBackPoints.FindIndex(p => p.Key == pointName);
            if (index < 0)
                return;

            byte[] before = index > 0 ? this.rollBackPoints[index - 1].Value : this.loadedSnapshot;
            this.rollForwardPoints.InsertRange(0, this.rollBackPoints.Skip(index));
            this.rollBackPoints.RemoveRange(index, this.rollBackPoints.Count - index);
            this.RestoreSurface(before);
        }

        /// <summary>
        /// Redoes the changes up to and including the named point.
        /// </summary>
        public void RollForward(FormDesignerService service, string pointName)
        {
            int index = this.rollForwardPoints.FindIndex(p => p.Key == pointName);
            if (index < 0)
                return;

            byte[] after = this.rollForwardPoints[index].Value;
            this.rollBackPoints.AddRange(this.rollForwardPoints.Take(index + 1));
            this.rollForwardPoints.RemoveRange(0, index + 1);
            this.RestoreSurface(after);
        }

        private void RestoreSurface(byte[] snapshot)
        {
            DesignerInfo designerInfo = this.DesignerInfo;
            this.Surface = snapshot.ReadSurface(this.ElementId, true, true);
            this.Surface.IsDesignTime = true;
            this.DesignerInfo = designerInfo;
            this.Surface.SetChanged();
            this.RefreshDesigner();
        }

        private string GetUniquePointName(string message)
        {
            string name = string.IsNullOrEmpty(message) ? "Change" : message;
            string result = name;
            int index = 1;
            while (this.rollBackPoints.Any(p => p.Key == result) || this.rollForwardPoints.Any(p => p.Key == result))
                result = string.Format("{0} ({1})", name, ++index);
            return result;
        }

        #endregion

        #region Data

        /// <summary>
        /// The data path of a toolbox data item: its toolbox path without the data root node. For
        /// "Form Data/Customer/Address" that is "Customer.Address"; an item at a root gives "".
        /// </summary>
        public static string GetWellKnownNodePath(string toolboxPath)
        {
            string[] nodes = SplitPath(toolboxPath);
            if (nodes.Length > 0 && IsDataRoot(nodes[0]))
                nodes = nodes.Skip(1).ToArray();
            return string.Join(".", nodes);
        }

        /// <summary>
        /// Flow managed data is bound on the form under the flow prefix.
        /// </summary>
        public static string GetWellknownPathForFlowManagedData(string wellknownPath)
        {
            return string.IsNullOrEmpty(wellknownPath) ? FLOW_MANAGED_DATA_PREFIX : FLOW_MANAGED_DATA_PREFIX + "." + wellknownPath;
        }

        public DataDescription GetFormInputDataDescription(string wellknownPath, string name, string typeName)
        {
            return FindDataDescription(this.GetFormInputData(), wellknownPath, name, typeName);
        }

        public DataDescription GetFlowInputDataDescription(string wellknownPath, string name, string typeName)
        {
            return FindDataDescription(this.GetFlowInputData(), wellknownPath, name, typeName);
        }

        public DataDescription GetFlowManagedDataDescription(string wellknownPath, string name, string typeName)
        {
            return FindDataDescription(this.GetFlowManagedData(), wellknownPath, name, typeName);
        }

        /// <summary>
        /// The form input data item whose full data name (path and name) is the given one.
        /// </summary>
        public DataDescription GetFormDataDescriptionByName(string dataName)
        {
            return FindDataDescriptionByName(this.GetFormInputData(), dataName);
        }

        public DataDescription GetFlowInputDataDescriptionByName(string dataName)
        {
            return FindDataDescriptionByName(this.GetFlowInputData(), dataName);
        }

        /// <summary>
        /// The toolbox data items under the nodes: the data roots at the top, then the members of
        /// the data the nodes lead to. Items with members of their own are categories.
        /// </summary>
        public FormToolboxInformation[] GetToolboxDataInformation(string[] nodes)
        {
            nodes = nodes ?? new string[0];
            if (nodes.Length == 0)
            {
                List<FormToolboxInformation> roots = new List<FormToolboxInformation>();
                if (this.GetFormInputData().Length > 0)
                    roots.Add(new FormToolboxInformation(FORM_DATA_NODE, FORM_DATA_NODE, (string)null, null));
                if (this.GetFlowInputData().Length > 0)
                    roots.Add(new FormToolboxInformation(FLOW_DATA_NODE, FLOW_DATA_NODE, (string)null, null));
                if (this.GetFlowManagedData().Length > 0)
                    roots.Add(new FormToolboxInformation(FLOW_MANAGED_DATA_NODE, FLOW_MANAGED_DATA_NODE, (string)null, null));
                return roots.ToArray();
            }

            DataDescription[] level = this.GetDataForRoot(nodes[0]);
            foreach (string node in nodes.Skip(1))
            {
                DataDescription parent = level.FirstOrDefault(d => d.Name == node);
                if (parent == null)
                    return new FormToolboxInformation[0];
                level = GetMembers(parent);
            }

            string path = string.Join(PATH_SEPARATOR.ToString(), nodes);
            return level.Select(d => this.BuildDataToolboxItem(nodes[0], path, d)).ToArray();
        }

        /// <summary>
        /// Data items anywhere in the data roots whose name contains the text (case ignored), at
        /// most maxRecords of them.
        /// </summary>
        public FormToolboxInformation[] SearchToolboxDataInformation(string searchString, int maxRecords)
        {
            List<FormToolboxInformation> result = new List<FormToolboxInformation>();
            if (string.IsNullOrEmpty(searchString))
                return result.ToArray();

            foreach (string root in new[] { FORM_DATA_NODE, FLOW_DATA_NODE, FLOW_MANAGED_DATA_NODE })
            {
                this.SearchData(root, root, this.GetDataForRoot(root), searchString, maxRecords, result, 0);
                if (result.Count >= maxRecords)
                    break;
            }
            return result.Take(maxRecords).ToArray();
        }

        private void SearchData(string root, string path, DataDescription[] data, string searchString, int maxRecords, List<FormToolboxInformation> result, int depth)
        {
            // Nested data is searched a few levels deep only, as types can refer to themselves.
            if (depth > 3)
                return;
            foreach (DataDescription description in data)
            {
                if (result.Count >= maxRecords)
                    return;
                if (description.Name != null && description.Name.IndexOf(searchString, StringComparison.OrdinalIgnoreCase) >= 0)
                    result.Add(this.BuildDataToolboxItem(root, path, description));
                if (description.HasReadableSubElements && !description.IsList)
                    this.SearchData(root, path + PATH_SEPARATOR + description.Name, GetMembers(description), searchString, maxRecords, result, depth + 1);
            }
        }

        private FormToolboxInformation BuildDataToolboxItem(string root, string path, DataDescription description)
        {
            return new FormToolboxInformation(description.Name, path, (string)null, null)
            {
                ConfigurationData = new ServiceLayer.Services.ContextData.DataPair[]
                {
                    new ServiceLayer.Services.ContextData.DataPair("IsFormInputData", root == FORM_DATA_NODE),
                    new ServiceLayer.Services.ContextData.DataPair("IsFlowManagedData", root == FLOW_MANAGED_DATA_NODE),
                    new ServiceLayer.Services.ContextData.DataPair("Type", description.Type?.GetTypeName())
                }
            };
        }

        /// <summary>
        /// The name the designer's recent items are kept under for this toolbox.
        /// </summary>
        public string GetElementFilterByType()
        {
            return this.ToolboxElementType.ToString();
        }

        private DataDescription[] GetDataForRoot(string root)
        {
            switch (root)
            {
                case FORM_DATA_NODE:
                    return this.GetFormInputData();
                case FLOW_DATA_NODE:
                    return this.GetFlowInputData();
                case FLOW_MANAGED_DATA_NODE:
                    return this.GetFlowManagedData();
                default:
                    return new DataDescription[0];
            }
        }

        private DataDescription[] GetFormInputData()
        {
            return this.Surface?.GetSurfaceInputData() ?? new DataDescription[0];
        }

        /// <summary>
        /// The data the flow has at the step the form is edited from.
        /// </summary>
        private DataDescription[] GetFlowInputData()
        {
            AbstractFlowStep step = this.GetFlowStep();
            if (step == null)
                return new DataDescription[0];
            return FlowUtilities.GetDataDescriptionsForStep(step, DataDescriptionType.Read) ?? new DataDescription[0];
        }

        /// <summary>
        /// The data the flow itself keeps (its input data), which a form can bind to directly.
        /// </summary>
        private DataDescription[] GetFlowManagedData()
        {
            if (string.IsNullOrEmpty(this.flowSessionId))
                return new DataDescription[0];
            Flow.Flow flow = FlowEditService.GetFlowFromSession(this.flowSessionId, false);
            return flow?.InputData ?? new DataDescription[0];
        }

        private AbstractFlowStep GetFlowStep()
        {
            if (string.IsNullOrEmpty(this.flowSessionId) || string.IsNullOrEmpty(this.flowStepId))
                return null;
            Flow.Flow flow = FlowEditService.GetFlowFromSession(this.flowSessionId, false);
            return flow?.GetStepById(this.flowStepId);
        }

        private static DataDescription[] GetMembers(DataDescription description)
        {
            return DataUtilities.GetDataDescriptions(description, DataDescriptionType.Read) ?? new DataDescription[0];
        }

        private static DataDescription FindDataDescription(DataDescription[] data, string wellknownPath, string name, string typeName)
        {
            DataDescription[] level = data ?? new DataDescription[0];
            foreach (string node in (wellknownPath ?? string.Empty).Split(new[] { '.' }, StringSplitOptions.RemoveEmptyEntries))
            {
                DataDescription parent = level.FirstOrDefault(d => d.Name == node);
                if (parent == null)
                    return null;
                level = GetMembers(parent);
            }
            return level.FirstOrDefault(d => d.Name == name && (string.IsNullOrEmpty(typeName) || d.Type?.GetTypeName() == typeName))
                ?? level.FirstOrDefault(d => d.Name == name);
        }

        private static DataDescription FindDataDescriptionByName(DataDescription[] data, string dataName)
        {
            if (string.IsNullOrEmpty(dataName))
                return null;
            int last = dataName.LastIndexOf('.');
            string path = last < 0 ? string.Empty : dataName.Substring(0, last);
            string name = last < 0 ? dataName : dataName.Substring(last + 1);
            return FindDataDescription(data, path, name, null);
        }

        private static string[] SplitPath(string toolboxPath)
        {
            return (toolboxPath ?? string.Empty).Split(new[] { PATH_SEPARATOR }, StringSplitOptions.RemoveEmptyEntries);
        }

        private static bool IsDataRoot(string node)
        {
            return node == FORM_DATA_NODE || node == FLOW_DATA_NODE || node == FLOW_MANAGED_DATA_NODE;
        }

        #endregion
    }
}
