/*
 * Defines a persisted, exportable folder entity describing a Python script: its file bytes,
 * working directory, input names and where its interpreter path comes from. PythonPath resolves
 * the interpreter either from the module-wide PythonModuleSettings, when PythonLocation is
 * Default, or from CustomPythonPath, and caches the result on the instance. GetValidationIssues
 * reports fatal issues for a missing file or a missing custom path, and GetActions adds an edit
 * action to whatever the base class supplies. Each editable property's setter raises
 * PropertyChanged after storing the value.
 */
using TorveNor.ServiceLayer;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Data.ORMapper;
using TorveNor.Design.ConfigurationStorage.Attributes;
using System.ComponentModel;
using TorveNor.ServiceLayer.Actions;
using TorveNor.ServiceLayer.Actions.Common;
using System.Collections.Generic;
using TorveNor.Design.Properties;
using TorveNor.ServiceLayer.Services.Folder;
using System.IO;

namespace Decisions.Python
{
    [Writable]
    [Exportable]
    public class PythonScript : AbstractFolderEntity, INotifyPropertyChanged, TorveNor.IValidationSource
    {
        #region Fields

        /// <summary>
        /// Primary key of the script record; the PythonScriptId property exposes it but hides it
        /// from the property editor.
        /// </summary>
        [WritableValue]
        [ORMPrimaryKeyField]
        private string pyhtonScriptId;
        [PropertyHidden()]
        public string PythonScriptId { get { return pyhtonScriptId; } set { pyhtonScriptId = value; } }

        [WritableValue]
        [ORMField]
        private string entityName;
        [ExcludeInDescription]
        [PropertyClassification(new string[] { "Data" }, "Name", -100)]
        [TorveNor.Utilities.validation.Rules.EmptyStringRule("Name is Required")]
        public override string EntityName
        {
            get { return entityName; }
            // A null name is stored as null, and any other value is passed through
            // ConvertCustomHtmlToAscii before it is stored; the change notification is raised in
            // both cases.
            set
            {
                this.entityName = value;
                if( this.entityName != null )
                {
                    this.entityName = TorveNor.StringUtils.ConvertCustomHtmlToAscii(this.entityName);
                }
                OnPropertyChanged("EntityName");
            }
        }

        /// <summary>
        /// Raw bytes of the script; when this is null, GetValidationIssues reports a fatal issue.
        /// </summary>
        [WritableValue]
        [ORMField]
        private byte[] scriptFile;
        [ExcludeInDescription]
        [PropertyClassification(new string[] { "Python" }, "File", 3)]
        public byte[] ScriptFile
        {
            get { return scriptFile; }
            set
            {
                scriptFile = value;
                OnPropertyChanged("ScriptFile");
            }
        }

        [WritableValue]
        [ORMField]
        private string workingDirectory;
        [PropertyClassification(new string[] { "Python" }, "Working Directory", 4)]
        public string WorkingDirectory
        {
            get { return workingDirectory; }
            set
            {
                workingDirectory = value;
                OnPropertyChanged("WorkingDirectory");
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }

        [WritableValue]
        [ORMField]
        private PythonLocation pythonLocation;
        [PropertyClassification(new string[] { "Python" }, "Read Python Path From", 1)]
        public PythonLocation PythonLocation
        {
            get { return pythonLocation; }
            set
            {
                pythonLocation = value;
                OnPropertyChanged("PythonLocation");
            }
        }

        [WritableValue]
        [ORMField]
        private string customPythonPath;
        [PropertyClassification(new string[] { "Python" }, "Path", 2)]
        [PropertyHiddenByValue("PythonLocation", PythonLocation.Custom, false)]
        public string CustomPythonPath
        {
            get { return customPythonPath; }
            set
            {
                customPythonPath = value;
                OnPropertyChanged("CustomPythonPath");
            }
        }

        [WritableValue]
        [ORMField(typeof(ORMXmlSerializedFieldConverter))]
        private string[] inputs;
        [PropertyClassification(new string[] { "Python" }, "Inputs", 5)]
        public string[] Inputs
        {
            // A null field is read as an empty array, so callers can enumerate Inputs without a
            // null check; the stored field itself stays null.
            get { return inputs ?? new string[0]; }
            set
            {
                inputs = value;
                OnPropertyChanged("Inputs");
            }
        }

        /// <summary>
        /// Cache for the resolved path; it has no ORMField attribute, so it is not persisted.
        /// </summary>
        private string pythonPath;
        [PropertyHidden]
        public string PythonPath
        {
            get
            {
                // Resolution runs only while the cache is null or empty. After a non-empty value
                // is cached, later changes to PythonLocation, CustomPythonPath or the module
                // settings are not seen by this instance; an empty result is retried on the next
                // read.
                if (string.IsNullOrEmpty(pythonPath))
                {
                    if (PythonLocation == PythonLocation.Default)
                    {
                        var settings = ModuleSettingsAccessor<PythonModuleSettings>.GetSettings();
                        pythonPath = settings.PythonPath;
                    }
                    else
                    {
                        pythonPath = CustomPythonPath;
                    }
                }
                return pythonPath;
            }
        }

        #endregion Fields
        public override BaseActionType[] GetActions(AbstractUserContext userContext, EntityActionType[] types)
        {
            List<BaseActionType> results = new List<BaseActionType>();

            // The base actions are fetched twice, once for the null check and once to copy them; a
            // null result adds nothing.
            if (base.GetActions(userContext, types) != null)
            {
                results.AddRange(base.GetActions(userContext, types));
            }

            // The edit action is always appended, with an empty description.
            results.Add(new EditEntityAction(typeof(PythonScript), "Edit Script", ""));
            return results.ToArray();
        }

        public TorveNor.ValidationIssue[] GetValidationIssues()
        {
            var issues = new List<TorveNor.ValidationIssue>();
            // The two checks are independent, so the result holds zero, one or two fatal issues,
            // each naming its property through nameof.
            if( this.ScriptFile == null )
            {
                issues.Add(new TorveNor.ValidationIssue(this, "File is required.", "", TorveNor.BreakLevel.Fatal, nameof(this.ScriptFile)));
            }
            // A null or empty path counts as missing only for Custom; with Default, an empty
            // module-wide path is not checked here.
            if( this.PythonLocation == PythonLocation.Custom && string.IsNullOrEmpty(this.CustomPythonPath) )
            {
                issues.Add(new TorveNor.ValidationIssue(this, "Python path is required.", "", TorveNor.BreakLevel.Fatal, nameof(this.CustomPythonPath)));
            }

            return issues.ToArray();
        }
    }
}
