/*
 * Lists JavaScript-based form controls in the designer toolbox, reads and writes each control's
 * stored payload, and offers an edit action that updates a control's registration.
 * JSControlFactory takes the toolbox entries from its base factory and rewrites each one in place.
 * It loads the item's registration, attaches configuration pairs, and switches the class name to a
 * JS-based component type. JSControlUtils turns stored bytes into JSControlStoredData by trying
 * three layouts in turn: a length-prefixed layout marked with '*', the serialized object graph,
 * and raw script bytes. Writing always goes through the serializer. UpdateJSControlAction builds
 * an editable object from a registration in GetValue, and SetValue writes the validated edits back
 * while keeping the existing artifacts.
 */
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using NorbeTix.UI.Core.FormDesignerModel;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Services.Image;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;

namespace TorveNor.Design.Form.JavaScriptControls
{
    /// <summary>
    /// Toolbox factory for JS controls; entries it returns are shown under the "JS Controls" root
    /// folder.
    /// </summary>
    internal sealed class JSControlFactory : BaseElementRegistrationFactory
    {
        public JSControlFactory(ElementType elementType) : base(elementType, true, true)
        {
        }

        protected override string[] RootFolderName => new string[] { "JS Controls" };

        /// <summary>
        /// Search results get the same post-processing as browsed nodes, so both paths show
        /// identical configuration, class names and images.
        /// </summary>
        public override FormToolboxInformation[] SearchSteps(string searchString, int maxRecords, string currentFolderId)
        {
            var toolboxItems = base.SearchSteps(searchString, maxRecords, currentFolderId);
            ProcessToolbox(toolboxItems);
            return toolboxItems;
        }

        /// <summary>
        /// Uses the base lookup, then rewrites the returned entries through ProcessToolbox before
        /// handing them back.
        /// </summary>
        public override FormToolboxInformation[] GetStepsInformation(string[] nodes, string currentFolderId)
        {
            var toolbox = base.GetStepsInformation(nodes, currentFolderId);
            ProcessToolbox(toolbox);
            return toolbox;
        }

        /// <summary>
        /// Mutates the given entries in place and returns nothing; a null array is skipped.
        /// </summary>
        private void ProcessToolbox(FormToolboxInformation[] toolbox)
        {
            if (toolbox != null)
            {
                // One image pair is built per call and shared by every entry.
                var imageInfo = GetFormControlImageInfo();
                foreach (var item in toolbox)
                {
                    // Each entry's registration is loaded by id under the current user context.
                    var element = ConfigurationStorageService.GetInternal(UserContextHolder.GetCurrent(), item.RegistrationId, false);
                    // When no element is found, GetData is never called and the null input yields
                    // null data, so the size pairs below fall back to 200.
                    var data = JSControlUtils.GetStoredDataObject(element?.GetData(false));
                    // JS_className records the entry's class name before the branches below
                    // replace it, so this assignment must stay ahead of them.
                    item.ConfigurationData = new ServiceLayer.Services.ContextData.DataPair[]
                    {
                        new ServiceLayer.Services.ContextData.DataPair("JS_className", item.ClassName),
                        new ServiceLayer.Services.ContextData.DataPair("JS_fileName", element?.EntityName + ".js"),
                        new ServiceLayer.Services.ContextData.DataPair("JS_registrationID", element?.ComponentRegistrationId),
                        new ServiceLayer.Services.ContextData.DataPair("JS_defaultWidth",data?.DefaultWidth ?? 200),
                        new ServiceLayer.Services.ContextData.DataPair("JS_defaultHeight",data?.DefaultHeight ?? 200)
                    };
                    // Only the first matching attribute decides the component type (data, then
                    // action, then page); if none matches, the class name is left unchanged.
                    if (element.ElementAttribute.Contains(ElementType.JavaScriptDataControl))
                    {
                        item.ClassName = typeof(Form.JSBased.JSBasedFormDataComponent).AssemblyQualifiedName;
                    }
                    else if (element.ElementAttribute.Contains(ElementType.JavaScriptActionControl))
                    {
                        item.ClassName = typeof(Form.JSBased.JSBasedFormActionComponent).AssemblyQualifiedName;
                    }
                    else if (element.ElementAttribute.Contains(ElementType.JavaScriptPageControl))
                    {
                        item.ClassName = typeof(Form.JSBased.JSBasedPageComponent).AssemblyQualifiedName;
                    }
                    item.Image = imageInfo.defaultImage;
                    item.HoveredImage = imageInfo.hoveredImage;
                }
            }
        }

        /// <summary>
        /// Both images are stored images addressed by an id of the form "folder|file".
        /// </summary>
        private (ImageInfo defaultImage, ImageInfo hoveredImage) GetFormControlImageInfo()
        {
            var defaultImage = new ImageInfo
            {
                ImageType = ImageInfoType.StoredImage,
                ImageId = "form control images|js_control_default.svg"
            };
            var hoveredImage = new ImageInfo
            {
                ImageType = ImageInfoType.StoredImage,
                ImageId = "form control images|js_control_default-hover.svg"
            };
            return (defaultImage, hoveredImage);
        }

        /// <summary>
        /// Form control steps have no favorites, so an empty array is returned rather than null.
        /// </summary>
        public override FormToolboxInformation[] GetFavoriteSteps()
        {
            return new FormToolboxInformation[0]; // not viable for form control steps
        }
    }

    /// <summary>
    /// Stored data for a javascript control
    /// </summary>
    [Writable]
    public sealed class JSControlStoredData
    {
        /// <summary>
        /// Raw script bytes; UpdateScriptFile writes these out as the served script file.
        /// </summary>
        [WritableValue]
        public byte[] JSFileData { get; set; }
        /// <summary>
        /// Artifacts archive bytes; the update action never edits them and only carries them over
        /// from the previous record.
        /// </summary>
        [WritableValue]
        public byte[] ArtifactsFileData { get; set; }
        /// <summary>
        /// Readers apply 200 for width and height only when no stored object exists at all.
        /// </summary>
        [WritableValue]
        public int DefaultWidth { get; set; }
        [WritableValue]
        public int DefaultHeight { get; set; }
        [WritableValue]
        public Flow.Mapping.DataDescription[] DesignTimeData { get; set; }
        /// <summary>
        /// Hidden from the property grid; it becomes the JSFile name in the edit form, which shows
        /// "JS Control File" when it is empty.
        /// </summary>
        [WritableValue]
        [Properties.PropertyHidden]
        public string FileName { get; set; }
    }

    public static class JSControlUtils
    {
        /// <summary>
        /// Fetches the configuration bytes for the registration id and decodes them through the
        /// byte-array overload.
        /// </summary>
        public static JSControlStoredData GetStoredDataObject(string registrationId)
        {
            return GetStoredDataObject(ConfigurationStorageService.Instance.GetConfigurationData(UserContextHolder.GetCurrent(), registrationId));
        }

        /// <summary>
        /// Returns null when nothing is stored; otherwise returns JSFileData, which may itself be
        /// null.
        /// </summary>
        public static byte[] GetJsFile(string registrationId)
        {
            var data = GetStoredDataObject(registrationId);
            if (data == null)
            {
                return null;
            }
            return data.JSFileData;
        }

        public static byte[] GetArtifactsZip(string registrationId)
        {
            var data = GetStoredDataObject(registrationId);
            if (data == null)
            {
                return null;
            }
            return data.ArtifactsFileData;
        }

        /// <summary>
        /// Overwrites the configuration record with the serialized form of data.
        /// </summary>
        public static void StoreData(string registrationId, JSControlStoredData data)
        {
            ConfigurationStorageService.Instance.SetConfigurationData(UserContextHolder.GetCurrent(), registrationId, GetDataToStore(data));
        }

        /// <summary>
        /// Does nothing when the script is null or empty, so no file is created or replaced.
        /// </summary>
        public static void UpdateScriptFile(ElementRegistration registration, bool notifyCluster = true)
        {
            var bytes = GetJsFile(registration.ComponentRegistrationId);
            if (bytes != null && bytes.Length > 0)
            {
                // CreateDirectory makes Scripts/formControls/jsFiles under the content root if it
                // is missing; the file is named EntityName plus the extension chosen for the
                // registration.
                var path = Path.Combine(Directory.CreateDirectory(Path.Combine(BaseDirectoryConstant.ContentRootDirectory, @"Scripts/formControls/jsFiles")).FullName, registration.EntityName + "." + DownloadJSControlAction.GetFileExtension(registration));
                // File.Create truncates any existing file at that path.
                using (FileStream fs = File.Create(path))
                {
                    fs.Write(bytes, 0, bytes.Length);
                }
                if (notifyCluster)
                {
                    // Queues a SyncJSControl event for the registration unless the caller passes
                    // notifyCluster false.
                    ServiceLayer.Services.PeerCache.NotifyClusterHelper.AddServerEventToList(new ServiceLayer.Services.PeerCache.SyncJSControl(registration.ComponentRegistrationId), false);
                }
            }
        }

        /// <summary>
        /// Null or empty input yields null, so callers treat it as "no stored data".
        /// </summary>
        public static JSControlStoredData GetStoredDataObject(byte[] data)
        {
            if (data == null || data.Length == 0)
            {
                return null;
            }
            JSControlStoredData existingData = null;
            using (MemoryStream ms = new MemoryStream(data))
            {
                using (BinaryReader br = new BinaryReader(ms))
                {
                    // The marker is a little-endian Int16, so it matches only when the first two
                    // bytes are 2A 00. A UTF-8 script beginning with "*" followed by any non-zero
                    // byte does not match.
                    if (br.ReadInt16() == '*')
                    {
                        // Layout after the marker: Int32 script length, script bytes, Int32
                        // artifacts length, artifacts bytes.
                        int jsFileLength = br.ReadInt32();
                        // ReadBytes returns fewer bytes than requested if the stream ends early.
                        var fileBytes = br.ReadBytes(jsFileLength);
                        int artifactsFileLength = br.ReadInt32();
                        var artifactsFileBytes = br.ReadBytes(artifactsFileLength);

                        // This layout stores no size, so the 200 by 200 default is set here.
                        existingData = new JSControlStoredData
                        {
                            DefaultWidth = 200,
                            DefaultHeight = 200,
                            JSFileData = fileBytes,
                            ArtifactsFileData = artifactsFileBytes
                        };
                    }
                }
            }
            // don't go any further if we have already read it
            if (existingData != null)
            {
                return existingData;
            }

            try
            {
                // NoUpdate is passed as the reference policy, so nothing here asks for references
                // inside the graph to be updated.
                return ConfigurationStorage.ObjectGraphSerializer.Deserialize<JSControlStoredData>(data, ConfigurationStorage.DataGraph.ReferenceUpdatePolicy.NoUpdate);
            }
            catch
            {
                // Any deserialization failure treats the whole buffer as a bare script; width and
                // height stay at 0 in this case.
                return new JSControlStoredData {
                    JSFileData = data
                };
            }
        }

        /// <summary>
        /// Counterpart of the serializer branch in GetStoredDataObject; the '*' layout is only ever
        /// read, never written.
        /// </summary>
        public static byte[] GetDataToStore(JSControlStoredData data)
        {
            return ConfigurationStorage.ObjectGraphSerializer.Serialize(data);
        }
    }

    /// <summary>
    /// Edit action for a JS control or resource registration; the object type chosen in the
    /// constructor drives what SetValue rewrites.
    /// </summary>
    [DataContract]
    public class UpdateJSControlAction : ServiceLayer.Actions.Common.EditObjectAction
    {
        /// <summary>
        /// Registration supplied at construction; GetValue reads from it, while SetValue reloads a
        /// fresh copy by its id.
        /// </summary>
        private ElementRegistration registration;
        private CreateJSControlAction.CreateJSControlObjectType objectType;
        /// <summary>
        /// The cancel action name is cleared, and the OK label changes for style and script
        /// resources.
        /// </summary>
        public UpdateJSControlAction(ElementRegistration registration) : base("Update Javascript Control", "", "", "Update JS Control Source: " + registration.EntityName)
        {
            this.registration = registration; 
            this.OkActionName = "SAVE CONTROL";
            this.CancelActionName = null;
            // Checks run action, data, page in that order. Anything else is a resource:
            // SubElementType "style" gives a style, every other value gives a script.
            if (registration.ElementAttribute.Contains(ElementType.JavaScriptActionControl))
            {
                this.objectType = CreateJSControlAction.CreateJSControlObjectType.Action;
            }
            else if (registration.ElementAttribute.Contains(ElementType.JavaScriptDataControl))
            {
                this.objectType = CreateJSControlAction.CreateJSControlObjectType.Data;
            }
            else if (registration.ElementAttribute.Contains(ElementType.JavaScriptPageControl))
            {
                this.objectType = CreateJSControlAction.CreateJSControlObjectType.Page;
            }
            else
            {
                if (registration.SubElementType == "style")
                {
                    this.objectType = CreateJSControlAction.CreateJSControlObjectType.ResourceStyle;
                    this.OkActionName = "SAVE STYLE";
                    return;
                }
                this.objectType = CreateJSControlAction.CreateJSControlObjectType.ResourceScript;
                this.OkActionName = "SAVE SCRIPT";
            }
        }

        /// <summary>
        /// Builds the edit object from the registration's inputs and outcomes plus its decoded
        /// stored data; sizes default to 200 when nothing is stored.
        /// </summary>
        protected override object GetValue(AbstractUserContext userContext)
        {
            var storedData = JSControlUtils.GetStoredDataObject(this.registration.GetData(false));
            var val = new UpdateJSControlObject
            {
                ControlType = objectType,
                ControlClassName = this.registration.ClassName,
                InputData = this.registration.InputData?.Select(i => FormInputDataDescription.Create(i)).ToArray(),
                OutputData = this.registration.OutcomeData?.FirstOrDefault()?.OutputData?.Select(i => FormInputDataDescription.Create(i)).ToArray(),
                PossibleOutcomePaths = this.registration.OutcomeData?.Select(o => o.ExitPointName).ToArray(),
                DesignTimeData = storedData?.DesignTimeData?.Select(d => FormInputDataDescription.Create(d)).ToArray(),
                DefaultWidth = storedData?.DefaultWidth ?? 200,
                DefaultHeight = storedData?.DefaultHeight ?? 200,
                JSFile = new Data.DataTypes.FileData(string.IsNullOrEmpty(storedData?.FileName) ? "JS Control File" : storedData.FileName, storedData?.JSFileData)
            };
            // Example: a page whose "Completed" outputs equal its inputs gets HasOutputData false,
            // so SetValue later reuses the inputs as outputs.
            val.HasOutputData = !ArrayUtilities.AreArraysEqual(val.InputData, val.OutputData, false);
            return val;
        }

        /// <summary>
        /// Returns silently on a wrong value type, on any validation result, or when the
        /// registration no longer exists in storage.
        /// </summary>
        protected override void SetValue(AbstractUserContext userContext, object value)
        {
            var controlObject = value as UpdateJSControlObject;
            if (controlObject == null)
            {
                return;
            }
            var validationResults = ValidationEngine.RunRulesOnObjectWithCache(value);
            if (!ArrayUtilities.IsEmpty(validationResults))
            {
                return;
            }
            var existingRegistration = ConfigurationStorageService.GetInternal(userContext, this.registration.ComponentRegistrationId, false);
            if (existingRegistration == null)
            {
                return;
            }
            // The class name is updated for every control type, while inputs and outcomes are
            // rewritten only for action and page types.
            existingRegistration.ClassName = controlObject.ControlClassName;
            //in cases where the child options are used to create a new registration, make sure we update none expected values
            if (controlObject.ControlType == CreateJSControlAction.CreateJSControlObjectType.Action || controlObject.ControlType == CreateJSControlAction.CreateJSControlObjectType.Page)
            {
                // Replaces inputs wholesale; a null list in the form leaves InputData null.
                existingRegistration.InputData = controlObject.InputData?.Select(i => i.GetDataDescription()).ToArray();
                if (controlObject.ControlType == CreateJSControlAction.CreateJSControlObjectType.Page)
                {
                    // A page always gets exactly one "Completed" outcome, carrying the outputs, or
                    // the inputs when HasOutputData is false.
                    existingRegistration.OutcomeData = new Flow.Mapping.OutcomeScenarioData[]
                    {
                        new Flow.Mapping.OutcomeScenarioData("Completed", (controlObject.HasOutputData ? controlObject.OutputData : controlObject.InputData)?.Select(i => i.GetDataDescription()).ToArray())
                    };
                }
                else
                {
                    // An action gets one outcome per path name, none of which carry output data.
                    existingRegistration.OutcomeData = controlObject.PossibleOutcomePaths?.Select(p => new Flow.Mapping.OutcomeScenarioData(p)).ToArray();
                }


            }

            // Stored data is rebuilt from the form, with artifacts data carried over from the old record.
            var storedData = new JSControlStoredData
            {
                DefaultWidth = controlObject.DefaultWidth,
                DefaultHeight = controlObject.DefaultHeight,
                DesignTimeData = controlObject.DesignTimeData?.Select(d => d.GetDataDescription()).ToArray(),
                FileName = controlObject.JSFile?.FileName,
                JSFileData = controlObject.JSFile == null ? null : FileUtilities.GetFileDataContents(controlObject.JSFile),
                ArtifactsFileData = JSControlUtils.GetStoredDataObject(existingRegistration.GetData(false))?.ArtifactsFileData
                
            };
            // Persists only the configuration bytes; the script file on disk is not rewritten
            // here.
            existingRegistration.SetData(JSControlUtils.GetDataToStore(storedData));
        }

        /// <summary>
        /// Edit model that hides the control type and files JSFile under "Runtime Information" with
        /// order 20.
        /// </summary>
        [ValidationRules]
        sealed class UpdateJSControlObject : CreateJSControlAction.BaseJSControlObject
        {
            [Properties.PropertyHidden]
            public override CreateJSControlAction.CreateJSControlObjectType ControlType { get => base.ControlType; set => base.ControlType = value; }

            [Properties.PropertyClassification(20, "JS File", new string[] { "Runtime Information" })]
            public override Data.DataTypes.FileData JSFile { get => base.JSFile; set => base.JSFile = value; }
        }
    }
}
