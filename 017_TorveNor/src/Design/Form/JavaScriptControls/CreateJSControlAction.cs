/*
 * Builds a new JavaScript control registration in a folder, either blank or copied from an
 * existing registration. One of the constructors fixes the control type, and the copy constructor
 * also records the template id. GetValue then produces the editable CreateJSControlObject,
 * pre-filled from the template's registration and stored data when copying. SetValue takes the
 * edited object back, runs validation and maps it onto a new ElementRegistration. That includes
 * its element attribute, input and outcome data, and the stored file and size data. The control
 * type decides which editor properties matter and how the registration is classified.
 */
using System;
using System.Linq;
using System.Runtime.Serialization;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Actions.Common;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Utilities;
using NorbeTix.UI.Core.FormDesignerModel;

namespace TorveNor.Design.Form.JavaScriptControls
{
    [DataContract]
    public sealed class CreateJSControlAction : EditObjectAction
    {
        /// <summary>
        /// Folder the new registration is placed in, written to EntityFolderID in SetValue.
        /// </summary>
        private string folderId;
        /// <summary>
        /// Set only by the copy constructor; when it is non-empty, GetValue pre-fills the object
        /// from that registration instead of returning a blank one.
        /// </summary>
        private string templateRegistrationId;

        /// <summary>
        /// The names also form the default action name through ToString. Resource types describe
        /// plain script or style files rather than instantiable controls.
        /// </summary>
        public enum CreateJSControlObjectType
        {
            Data = 0,
            Action,
            Page,
            ResourceScript,
            ResourceStyle
        }

        /// <summary>
        /// Chosen at construction and copied into the edited object's ControlType by GetValue.
        /// </summary>
        private CreateJSControlObjectType objectType;

        /// <summary>
        /// The name is built from the enum name, so Page gives "Add Page Control".
        /// </summary>
        public CreateJSControlAction(string folderId, CreateJSControlObjectType objectType = CreateJSControlObjectType.Data)
            : this(folderId, "Add " + objectType + " Control", objectType)
        {
        }

        public CreateJSControlAction(string folderId, string name, CreateJSControlObjectType objectType)
            : base(name, "", Constants.ACTION_CATEGORY_CREATE_FORM, "Add Javascript Control")
        {
            this.folderId = folderId;
            this.objectType = objectType;
            this.SubCategory = "Add Javascript Control";
            this.OkActionName = "SAVE CONTROL";
            this.CancelActionName = null;
            this.Filtered = true;
        }

        /// <summary>
        /// Copy constructor that fetches the template at construction so the type and OK label can
        /// be decided up front; a missing registration throws LoggedException.
        /// </summary>
        public CreateJSControlAction(string folderId, string templateRegistrationId)
            : base("Copy Javascript Control", "", "Edit", "Copy Javascript Control")
        {
            var template = new ORM<ElementRegistration>().Fetch(templateRegistrationId);
            if (template == null)
            {
                throw new LoggedException($"Element registration '{templateRegistrationId}' not found");
            }

            this.templateRegistrationId = templateRegistrationId;
            this.folderId = folderId;
            this.SubCategory = null;
            this.OkActionName = "SAVE CONTROL";
            this.CancelActionName = null;
            this.Filtered = false;

            // Attributes are checked in the order Action, Data, Page. Anything else counts as a
            // resource: a style only when SubElementType is exactly "style", otherwise a script,
            // whose OK label becomes "SAVE SCRIPT".
            if (template.ElementAttribute.Contains(ElementType.JavaScriptActionControl))
                this.objectType = CreateJSControlObjectType.Action;
            else if (template.ElementAttribute.Contains(ElementType.JavaScriptDataControl))
                this.objectType = CreateJSControlObjectType.Data;
            else if (template.ElementAttribute.Contains(ElementType.JavaScriptPageControl))
                this.objectType = CreateJSControlObjectType.Page;
            else
            {
                // resource files:
                if (template.SubElementType == "style")
                {
                    this.objectType = CreateJSControlObjectType.ResourceStyle;
                    this.OkActionName = "SAVE STYLE";
                }
                else
                {
                    this.objectType = CreateJSControlObjectType.ResourceScript;
                    this.OkActionName = "SAVE SCRIPT";
                }
            }
        }

        public override bool HideInUserPortal => true;

        /// <summary>
        /// Property bag shown in the designer, grouped by the three categories. The
        /// PropertyHiddenByValue attributes tie each field's visibility to ControlType and, for
        /// OutputData, also to HasOutputData.
        /// </summary>
        [CategoryClassification(10, "Control Information")]
        [CategoryClassification(20, "Default Size")]
        [CategoryClassification(30, "Runtime Information")]
        internal class BaseJSControlObject : IValidationSource
        {
            /// <summary>
            /// Virtual so the derived editor object can add its own classification attribute while
            /// sharing this storage.
            /// </summary>
            public virtual CreateJSControlObjectType ControlType
            {
                get;
                set;
            }

            [PropertyClassification(10, "JS Class Name", "Runtime Information")]
            [PropertyHiddenByValue("ControlType", CreateJSControlObjectType.ResourceScript, true)]
            [PropertyHiddenByValue("ControlType", CreateJSControlObjectType.ResourceStyle, true)]
            public string ControlClassName
            {
                get;
                set;
            }

            public virtual TorveNor.Data.DataTypes.FileData JSFile
            {
                get;
                set;
            }

            /// <summary>
            /// Hidden from the editor; it carries the template's stored file name, while SetValue
            /// stores JSFile.FileName instead.
            /// </summary>
            [PropertyHidden]
            public virtual string FileName
            {
                get;
                set;
            }

            [PropertyClassification(30, "Input Data", "Control Information")]
            [PropertyHiddenByValue("ControlType", CreateJSControlObjectType.Data, false)]
            public FormInputDataDescription[] InputData
            {
                get;
                set;
            }

            /// <summary>
            /// When false, SetValue reuses InputData as the output of the Data control's
            /// "Completed" outcome, and OutputData is ignored.
            /// </summary>
            [PropertyClassification(35, "Different Output Data", "Control Information")]
            [PropertyHiddenByValue("ControlType", CreateJSControlObjectType.Data, false)]
            public bool HasOutputData
            {
                get;
                set;
            }

            [PropertyClassification(40, "Output Data", "Control Information")]
            [PropertyHiddenByValue("ControlType", CreateJSControlObjectType.Data, false)]
            [PropertyHiddenByValue("HasOutputData", true, false)]
            public FormInputDataDescription[] OutputData
            {
                get;
                set;
            }

            [PropertyClassification(30, "Possible Outcome Paths", "Control Information")]
            [PropertyHiddenByValue("ControlType", CreateJSControlObjectType.Action, false)]
            public string[] PossibleOutcomePaths
            {
                get;
                set;
            }

            /// <summary>
            /// Defaults to 200 and must be above 0; GetValue also falls back to 200 when copying.
            /// </summary>
            [PropertyClassification(10, "Width", "Default Size")]
            [Utilities.validation.Rules.NumberAboveRule(0)]
            public int DefaultWidth
            {
                get;
                set;
            } = 200;

            [PropertyClassification(20, "Height", "Default Size")]
            [Utilities.validation.Rules.NumberAboveRule(0)]
            public int DefaultHeight
            {
                get;
                set;
            } = 200;

            [PropertyClassification(50, "Design Time Data", "Control Information")]
            public FormInputDataDescription[] DesignTimeData
            {
                get;
                set;
            }

            /// <summary>
            /// Adds Fatal issues for two cases. The first is an Action control whose
            /// PossibleOutcomePaths is empty. The second is any Data, Action or Page control whose
            /// class name is null or whitespace; resource types need no class name.
            /// </summary>
            public ValidationIssue[] GetValidationIssues()
            {
                var issues = new System.Collections.Generic.List<ValidationIssue>();

                if (this.ControlType == CreateJSControlObjectType.Action && this.PossibleOutcomePaths.IsEmpty())
                {
                    issues.Add(new ValidationIssue(this, "You must supply at least one outcome path.", "", BreakLevel.Fatal,
                        nameof(PossibleOutcomePaths)));
                }

                if (this.ControlType != CreateJSControlObjectType.ResourceScript && this.ControlType != CreateJSControlObjectType.ResourceStyle && String.IsNullOrWhiteSpace(this.ControlClassName))
                {
                    issues.Add(new ValidationIssue(this, "You must supply the name of the class to be instantiated on client side for this control.", "", BreakLevel.Fatal,
                        nameof(ControlClassName)));
                }

                return issues.ToArray();
            }
        }

        /// <summary>
        /// Concrete editor object that adds the required control name and a required JS file to the
        /// shared base properties.
        /// </summary>
        [ValidationRules]
        private sealed class CreateJSControlObject : BaseJSControlObject
        {
            [PropertyClassification(20, "Control Type", "Control Information")]
            public override CreateJSControlObjectType ControlType
            {
                get { return base.ControlType; }
                set { base.ControlType = value; }
            }

            [PropertyClassification(10, "Name", "Control Information")]
            [RequiredProperty("You must supply a name for this control.")]
            public string ControlName
            {
                get;
                set;
            }

            [RequiredProperty("You must provide the JS file to be loaded on client side for this control.")]
            [PropertyClassification(20, "JS File", "Runtime Information")]
            public override TorveNor.Data.DataTypes.FileData JSFile
            {
                get { return base.JSFile; }
                set { base.JSFile = value; }
            }
        }

        /// <summary>
        /// In copy mode the template is fetched again and its stored data decoded; either one
        /// missing throws LoggedException.
        /// </summary>
        protected override object GetValue(AbstractUserContext userContext)
        {
            if (String.IsNullOrEmpty(this.templateRegistrationId) == false)
            {
                var template = new ORM<ElementRegistration>().Fetch(this.templateRegistrationId);
                if (template == null)
                {
                    throw new LoggedException($"Element registration '{this.templateRegistrationId}' not found");
                }
                // Decodes what SetValue stored through JSControlUtils.GetDataToStore, giving
                // access to the file contents, design-time data and size.
                var data = JSControlUtils.GetStoredDataObject(template.GetData());
                if (data == null)
                {
                    throw new LoggedException($"Stored data not found for element registration '{this.templateRegistrationId}'");
                }

                // The copy's name is prefixed with "Copy of ". Input data and outcome path names
                // come from the registration, while file, size and design-time data come from the
                // stored data.
                var result = new CreateJSControlObject()
                {
                    ControlType = this.objectType,
                    ControlName = "Copy of " + template.Name,
                    JSFile = new TorveNor.Data.DataTypes.FileData(String.IsNullOrEmpty(data.FileName) ? "JS Control File" : data.FileName, data.JSFileData),
                    ControlClassName = template.ClassName,
                    FileName = data.FileName,
                    InputData = template.InputData?.Select(i => FormInputDataDescription.Create(i)).ToArray(),
                    OutputData = template.OutcomeData?.FirstOrDefault()?.OutputData?.Select(i => FormInputDataDescription.Create(i)).ToArray(),
                    PossibleOutcomePaths = template.OutcomeData?.Select(o => o.ExitPointName).ToArray(),
                    DesignTimeData = data?.DesignTimeData?.Select(d => FormInputDataDescription.Create(d)).ToArray(),
                    DefaultWidth = data?.DefaultWidth ?? 200,
                    DefaultHeight = data?.DefaultHeight ?? 200
                };
                // Output is treated as distinct only when the arrays differ. A Data control saved
                // with HasOutputData false has identical input and output, so the copy gets false
                // again.
                result.HasOutputData = !ArrayUtilities.AreArraysEqual(result.InputData, result.OutputData, true);
                return result;
            }
            else
            {
                // Blank object with only the type set, so width and height keep their 200
                // defaults.
                return new CreateJSControlObject { ControlType = this.objectType };
            }
        }

        protected override void SetValue(AbstractUserContext userContext, object value)
        {
            // Any other value type is ignored without creating anything.
            if (!(value is CreateJSControlObject ctrlObj))
            {
                return;
            }

            // Any reported rule issue, including those from GetValidationIssues, stops here before
            // a registration is built.
            if (!ValidationEngine.RunRulesOnObjectWithCache(value).IsEmpty())
            {
                // Don't save if a validation rule fails
                return;
            }

            var registration = new ElementRegistration();
            registration.EntityFolderID = this.folderId;
            // Each call builds a fresh ElementRegistration under a new GUID, so a copy never
            // reuses the template's component id.
            registration.ComponentRegistrationId = Guid.NewGuid().ToString();
            // The control name becomes both the display name and the entity name;
            // DownloadJSControlAction derives file names from EntityName.
            registration.Name = registration.EntityName = ctrlObj.ControlName;
            registration.ClassName = ctrlObj.ControlClassName;
            // Page and resource types get no input or outcome data.
            if (ctrlObj.ControlType == CreateJSControlObjectType.Action || ctrlObj.ControlType == CreateJSControlObjectType.Data)
            {
                registration.InputData = ctrlObj.InputData?.Select(i => i.GetDataDescription()).ToArray();
                if (ctrlObj.ControlType == CreateJSControlObjectType.Data)
                {
                    // Data controls always get exactly one outcome named "Completed".
                    registration.OutcomeData = new[]
                        {
                            new OutcomeScenarioData("Completed",
                                (ctrlObj.HasOutputData ? ctrlObj.OutputData : ctrlObj.InputData)?.Select(i => i.GetDataDescription()).ToArray())
                        };
                }
                else
                {
                    // Each outcome path becomes one outcome named by the path, which GetValue
                    // reads back as ExitPointName.
                    registration.OutcomeData = ctrlObj.PossibleOutcomePaths?.Select(p => new OutcomeScenarioData(p)).ToArray();
                }
            }

            switch (ctrlObj.ControlType)
            {
                case CreateJSControlObjectType.Action:
                    registration.ElementAttribute = new[] { ElementType.JavaScriptActionControl };
                    break;

                case CreateJSControlObjectType.Data:
                    registration.ElementAttribute = new[] { ElementType.JavaScriptDataControl };
                    break;

                case CreateJSControlObjectType.Page:
                    registration.ElementAttribute = new[] { ElementType.JavaScriptPageControl };
                    break;

                case CreateJSControlObjectType.ResourceScript:
                    registration.ElementAttribute = new[] { ElementType.JavaScriptControlResource };
                    registration.SubElementType = "script";
                    break;

                case CreateJSControlObjectType.ResourceStyle:
                    registration.ElementAttribute = new[] { ElementType.JavaScriptControlResource };
                    registration.SubElementType = "style";
                    break;

                // A value outside the enum leaves before any data is stored on the registration.
                default:
                    return;
            }

            // Width, height, design-time data and the file are packed through
            // JSControlUtils.GetDataToStore, the counterpart of GetStoredDataObject in GetValue.
            registration.SetData(
                JSControlUtils.GetDataToStore(new JSControlStoredData
                {
                    DefaultWidth = ctrlObj.DefaultWidth,
                    DefaultHeight = ctrlObj.DefaultHeight,
                    DesignTimeData = ctrlObj.DesignTimeData?.Select(d => d.GetDataDescription()).ToArray(),
                    FileName = ctrlObj.JSFile.FileName,
                    JSFileData = ctrlObj.JSFile?.GetFileDataContents()
                })
            );
        }
    }
}
