/*
 * A timeline component whose states come from one of two sources selected by StateSource: a folder
 * id, or a list of states plus a current state. StaticInput decides whether that source is fixed
 * in the designer or read from named form data. The four Show* flags combine both settings and
 * drive PropertyHiddenByValue so that only the matching inputs are shown. GetValidationIssues
 * requires the single input the current combination needs. In non-static mode, InputData declares
 * the named entries, ConsumeData copies their values into the properties, and ControlValues writes
 * them back out.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using Welnotec.Components;
using TorveNor;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Utilities;
using TorveNor.Design.Flow.Mapping;
using TorveNor.ServiceLayer.Services.ContextData;
using NorbeTix.UI.Core.FormDesignerModel;

namespace Welnotec.Components
{
    [Writable()]
    public class SilverHorizontalFolderTimeline : ContentBase<Object>, ISilverFormDataConsumer, IDataConsumer, INotifyPropertyChanged
    {

        /// <summary>
        /// Every new instance gets a fresh GUID id and a requested size of 500 by 100.
        /// </summary>
        public SilverHorizontalFolderTimeline()
        {
            this.ComponentId = Guid.NewGuid().ToString();
            RequestedWidth = 500;
            RequestedHeight = 100;
        }

        private string folderId = null;

        private TimlineStateSource stateSource;
        [ClientOption()]
        [WritableValue()]
        [PropertyClassification(0, "Source", new string[] { "Input" })]
        public TimlineStateSource StateSource
        {
            get
            {
                return stateSource;
            }

            set
            {
                stateSource = value;
                OnPropertyChanged("StateSource");

                // The Show* flags are computed from StateSource and StaticInput, so they must be
                // re-announced here. Without these notices, the editor would keep showing the
                // fields of the previous mode.
                OnPropertyChanged("ShowFolderId");
                OnPropertyChanged("ShowFolderDataName");
                OnPropertyChanged("ShowDefine");
                OnPropertyChanged("ShowDefineDataName");
            }
        }

        private bool staticInput = false;
        [ClientOption()]
        [WritableValue()]
        [PropertyClassification(1, "Is Static", new string[] { "Input" })]
        public bool StaticInput
        {
            get
            {
                return this.staticInput;
            }

            set
            {
                this.staticInput = value;
                OnPropertyChanged("StaticInput");
                // Same reason as for StateSource: the four visibility flags depend on this value.
                OnPropertyChanged("ShowFolderId");
                OnPropertyChanged("ShowFolderDataName");
                OnPropertyChanged("ShowDefine");
                OnPropertyChanged("ShowDefineDataName");
            }
        }

        /// <summary>
        /// Getter-only override, so this component always reports that it does not take part in
        /// tabbing.
        /// </summary>
        [PropertyHidden()]
        public override bool RespectTabbing
        {
            get
            {
                return false;
            }
        }

        [ClientOption()]
        [WritableValue()]
        [PropertyClassification(2, "Folder ID", new string[] { "Input" })]
        [FolderPickerEditor(null, PickerFolderVisibility.All)]
        [PropertyHiddenByValue("ShowFolderId", true, false)]
        public string FolderId
        {
            get
            {
                return folderId;
            }

            set
            {
                folderId = value;
                OnPropertyChanged("FolderId");
            }
        }

        private string folderDataName;
        [ClientOption()]
        [WritableValue()]
        [PropertyClassification(2, "Folder ID Data Name", new string[] { "Input" })]
        [PropertyHiddenByValue("ShowFolderDataName", true, false)]
        public string FolderIdDataName
        {
            get
            {
                return folderDataName;
            }

            set
            {
                folderDataName = value;
                OnPropertyChanged("FolderIdDataName");
            }
        }

        private string[] states;
        [ClientOption()]
        [WritableValue()]
        [PropertyClassification(2, "States", new string[] { "Input" })]
        [PropertyHiddenByValue("ShowDefine", true, false)]
        public string[] States
        {
            get
            {
                return states;
            }

            set
            {
                states = value;
                OnPropertyChanged("States");
            }
        }

        private string statesDataName;
        [ClientOption()]
        [WritableValue()]
        [PropertyClassification(2, "States Data Name", new string[] { "Input" })]
        [PropertyHiddenByValue("ShowDefineDataName", true, false)]
        public string StatesDataName
        {
            get
            {
                return statesDataName;
            }

            set
            {
                statesDataName = value;
                OnPropertyChanged("StatesDataName");
            }
        }

        /// <summary>
        /// Shown under the same condition as StatesDataName, so the current state's data name
        /// appears only for non-static defined states.
        /// </summary>
        private string currentstatesDataName;
        [ClientOption()]
        [WritableValue()]
        [PropertyClassification(3, "Current State Data Name", new string[] { "Input" })]
        [PropertyHiddenByValue("ShowDefineDataName", true, false)]
        public string CurrentStatesDataName
        {
            get
            {
                return currentstatesDataName;
            }

            set
            {
                currentstatesDataName = value;
                OnPropertyChanged("CurrentStatesDataName");
            }
        }

        private string currentState;
        [ClientOption()]
        [WritableValue()]
        [PropertyClassification(3, "Current State", new string[] { "Input" })]
        [PropertyHiddenByValue("ShowDefine", true, false)]
        public string CurrentState
        {
            get
            {
                return currentState;
            }

            set
            {
                currentState = value;
                OnPropertyChanged("CurrentState");
            }
        }

        /// <summary>
        /// For a FolderId or DefineStates source, exactly one of the four flags is true. For
        /// example, FolderId with StaticInput false shows only FolderIdDataName. Any other
        /// StateSource value leaves all four false.
        /// </summary>
        public bool ShowFolderId => StateSource == TimlineStateSource.FolderId && this.StaticInput;

        public bool ShowFolderDataName => StateSource == TimlineStateSource.FolderId && !this.StaticInput;

        public bool ShowDefine => StateSource == TimlineStateSource.DefineStates && StaticInput;

        public bool ShowDefineDataName => StateSource == TimlineStateSource.DefineStates && !this.StaticInput;

        /// <summary>
        /// Keeps the base issues and adds at most one Fatal issue, for the input the current mode
        /// needs. Any StateSource other than DefineStates is checked like FolderId. Whitespace-only
        /// names count as missing. CurrentState and CurrentStatesDataName are never checked.
        /// </summary>
        public override ValidationIssue[] GetValidationIssues()
        {
            List<ValidationIssue> issues = new List<ValidationIssue>(base.GetValidationIssues());

            if (StateSource == TimlineStateSource.DefineStates)
            {
                if (this.StaticInput)
                {
                    if (ArrayUtilities.IsEmpty(this.States))
                        issues.Add(new ValidationIssue(this, "States cannot be empty", "States cannot be empty", BreakLevel.Fatal, nameof(this.States)));
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(this.StatesDataName))
                        issues.Add(new ValidationIssue(this, "States Data name cannot be empty", "States Data name cannot be empty", BreakLevel.Fatal, nameof(this.StatesDataName)));
                }
            }
            else
            {
                if (this.StaticInput)
                {
                    if (string.IsNullOrWhiteSpace(this.FolderId))
                        issues.Add(new ValidationIssue(this, "Folder Id cannot be empty", "FolderId cannot be empty", BreakLevel.Fatal, nameof(this.FolderId)));
                }
                else
                {
                    if (string.IsNullOrWhiteSpace(this.FolderIdDataName))
                        issues.Add(new ValidationIssue(this, "Folder Id Data name cannot be empty", "FolderId Data name cannot be empty", BreakLevel.Fatal, nameof(this.FolderIdDataName)));
                }
            }

            return issues.ToArray();
        }

        public object ConsumeDataReturnValue { get; set; }

        /// <summary>
        /// In static mode, incoming data is ignored and the designer values stay. Values go through
        /// the property setters, so each update raises a change notice. A value of the wrong type
        /// becomes null, while a missing key keeps the old value.
        /// </summary>
        public virtual void ConsumeData(IDictionary<string, object> data)
        {
            if(!this.StaticInput)
            {
                if(StateSource == TimlineStateSource.FolderId)
                {
                    if (!string.IsNullOrEmpty(FolderIdDataName) && data.ContainsKey(FolderIdDataName))
                    {
                        this.FolderId = data[FolderIdDataName] as string;
                    }
                }
                else
                {
                    // The state list and the current state are read independently, so one can
                    // update while the other keeps its earlier value.
                    if (!string.IsNullOrEmpty(StatesDataName) && data.ContainsKey(StatesDataName))
                    {
                        this.States = data[StatesDataName] as string[];
                    }

                    if (!string.IsNullOrEmpty(CurrentStatesDataName) && data.ContainsKey(CurrentStatesDataName))
                    {
                        this.CurrentState = data[CurrentStatesDataName] as string;
                    }
                }
            }
        }

        /// <summary>
        /// Descriptions are added even when their data names are empty, unlike in ControlValues.
        /// Static mode returns an empty array. Any source that is not FolderId falls to the states
        /// branch and declares two entries.
        /// </summary>
        public virtual DataDescription[] InputData
        {
            get
            {
                List<DataDescription> dataDescriptions = new List<DataDescription>();

                if (!this.StaticInput)
                {
                    if (StateSource == TimlineStateSource.FolderId)
                    {
                        dataDescriptions.Add(new DataDescription(typeof(string), this.FolderIdDataName, false, false, false));
                    }
                    else
                    {
                        dataDescriptions.Add(new DataDescription(typeof(string), this.StatesDataName, true, false, false));
                        dataDescriptions.Add(new DataDescription(typeof(string), this.CurrentStatesDataName, false, false, false));
                    }
                }

                return dataDescriptions.ToArray();
            }
        }

        [PropertyHidden]
        public override DataPair[] ControlValues
        {
            get
            {
                // A pair is emitted only when its data name is set. A null FolderId or
                // CurrentState is sent as an empty string, while States is passed as-is and may be
                // null.
                List<DataPair> dataPairs = new List<DataPair>();

                if (!this.StaticInput)
                {
                    if (StateSource == TimlineStateSource.FolderId)
                    {
                        if (!string.IsNullOrEmpty(this.FolderIdDataName))
                        {
                            dataPairs.Add(new DataPair(this.FolderIdDataName, this.FolderId ?? string.Empty));
                        }
                    }
                    else
                    {
                        if (!string.IsNullOrEmpty(this.StatesDataName))
                        {
                            dataPairs.Add(new DataPair(this.StatesDataName, this.States));
                        }
                        if (!string.IsNullOrEmpty(this.CurrentStatesDataName))
                        {
                            dataPairs.Add(new DataPair(this.CurrentStatesDataName, this.CurrentState ?? string.Empty));
                        }
                    }
                }

                if (dataPairs.Count > 0)
                    return dataPairs.ToArray();

                return new DataPair[] { };
            }
        }
    }
}
