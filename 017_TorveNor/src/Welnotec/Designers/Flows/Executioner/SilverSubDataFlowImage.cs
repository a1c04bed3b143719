/*
 * Image variant of the sub-flow control: it shows a picked image with alt text instead of button
 * text, and it resolves its linked flow through the configuration storage service. The constructor
 * hooks OnGetFlowById onto the base class's GetFlow event. When the base refreshes flow data, the
 * registration for the current FlowId is loaded for the current user and handed back through the
 * callback. On export, the image's document is bundled with whatever entities the caller already
 * collected.
 */
using System;
using System.Collections.Generic;
using NorbeTix.UI.Forms;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.ConfigurationStorage.Attributes;
using Welnotec.Components;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.Data.ORMapper;
using TorveNor.Design;
using TorveNor.Utilities.Data;

namespace Welnotec.Designers.Flows.Executioner
{
    [Writable]
    [CategoryClassification(0, " Data")]
    [CategoryClassification(1, "Input Data")]
    [CategoryClassification(2, "Flow Data")]
    public class SilverSubDataFlowImage : SubDataFlowControlBase, ISurfaceAware, IActionableFormComponent, IElementLinkProvider, IExportable
    {

        /// <summary>
        /// The constructor to set the Sub-Flow-Specific Callback
        /// </summary>
        public SilverSubDataFlowImage()
            : base()
        {
            // This subscription supplies the GetFlow handler that the base class's UpdateFlowData
            // passes to its helper.
            this.GetFlow += OnGetFlowById;
            // Each new instance gets a fresh GUID as its component id. The base class builds the
            // id of its generated rule flow registration from this value.
            this.ComponentId = Guid.NewGuid().ToString();
            RequestedWidth = 48;
            RequestedHeight = 48;
        }

        private string flowId = null;

        public void OnGetFlowById(Action<ElementRegistration> callBack)
        {
            // FlowId is read at call time, so the base FlowId setter has to store the new id
            // before it triggers a refresh, and it does.
            ElementRegistration reg = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), this.FlowId, false);
            callBack(reg);
        }

        /// <summary>
        /// Gets the entities (documents) that need to be exported with this component.
        /// </summary>
        /// <param name="entities"></param>
        /// <returns></returns>
        public IORMEntity[] GetExportEntities(IORMEntity[] entities)
        {
            // The caller's entities are copied into a new list, so the input array is left
            // unchanged. A null array makes the List constructor throw.
            var exportEntities = new List<IORMEntity>(entities);
            TorveNor.ServiceLayer.Services.Document.Document imageDocument = ImageInfoHelper.GetExportEntityFromImageInfo(this.ImageInfo);
            // No document is added when the helper returns none for the current image, so the
            // result can equal the input.
            if (imageDocument != null)
            {
                exportEntities.Add(imageDocument);
            }

            return exportEntities.ToArray();
        }

        [ClientOption]
        [WritableValue]
        [PropertyClassification(1, "Image", new string[] { "Data" })]
        public ImageInfo ImageInfo
        {
            get
            {
                return imageInfo;
            }
            set
            {
                imageInfo = value;
                OnPropertyChanged("ImageInfo");
            }
        }

        [WritableValue]
        private string altText = string.Empty;

        [ClientOption]
        [PropertyClassification(2, "Alt Text", new string[] { "Data" })]
        public string AltText
        {
            get { return altText; }
            set
            {
                altText = value;
                OnPropertyChanged("AltText");
            }
        }

        private NorbeTix.UI.Forms.FormCustomRuleInput[] inputs;
        private NorbeTix.UI.Forms.FormDataFlowOutput[] outputs;
        private ImageInfo imageInfo;

        [PropertyHidden]
        public override string Text { get; set; }

        [PropertyHidden]
        public override bool TextFromDataName
        {
            get
            {
                // This getter always returns false, so the base paths that depend on
                // TextFromDataName never act for this control, even though the inherited setter
                // still stores a value. Those paths are InputData, SetValue, ControlValues and the
                // data-name validation.
                return false;
            }
        }

        public override string GetFlowId()
        {
            return flowId;
        }

        public override FormCustomRuleInput[] GetFlowInputs()
        {
            // This goes through the base FlowInputs getter, which returns a new array and marks
            // each stored input with HideRunOnValueChanged.
            return FlowInputs;
        }

        public override FormDataFlowOutput[] GetFlowOutputs()
        {
            return FlowOutputs;
        }
    }
}
