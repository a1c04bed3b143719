/*
 * Defines a flow type whose flows take one string input, "Connection String", and end in a single
 * "Done" outcome. That outcome carries lists of table, view and procedure descriptors. The file
 * also holds a data-contract setting that stores the id of such a flow, plus the picker used to
 * choose one. ODBCMetadataFlowBehavior overrides the default behavior: the flow is user-settable,
 * kept out of recent results, and has constrained outputs. OdbcMetadataFlow holds the selected
 * flow id and raises PropertyChanged only when that id actually changes.
 */
using TorveNor.Data.DataTypes;
using TorveNor.Design.Flow;
using TorveNor.Design.Flow.Mapping;
using System.Runtime.Serialization;
using System.ComponentModel;
using TorveNor.Design.Properties;
using TorveNor.Utilities.validation;
using TorveNor.Utilities.validation.Rules;
using TorveNor.ServiceLayer.Services.ConfigurationStorage;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.ServiceLayer.Services.DatabaseIntegration.FlowSteps.ODBCSteps
{
    public class ODBCMetadataFlowBehavior : DefaultFlowBehavior
    {
        public override string Name
        {
            get
            {
                return "ODBC Metadata Flow";
            }
        }
        public override bool IsUserSettable
        {
            get
            {
                return true;
            }
        }
        public override bool IncludeInRecentResults
        {
            get
            {
                return false;
            }
        }
        public override bool ConstrainFlowOutputs
        {
            get
            {
                return true;
            }
        }
        public override bool ShowFlowInputData(TorveNor.Design.Flow.Flow f)
        {
            return true;
        }
        /// <summary>
        /// The declared inputData is ignored; every such flow gets exactly this one string input.
        /// </summary>
        public override DataDescription[] ProcessInputDeclaration(TorveNor.Design.Flow.Flow flow, DataDescription[] inputData)
        {
            return new DataDescription[]
            {
                new DataDescription(typeof(string), "Connection String")
            };
        }

        /// <summary>
        /// A single outcome, "Done", with three list outputs. Tables and Views share the
        /// DBFullTableInfo type; only Procedures uses DBFullProcedureInfo.
        /// </summary>
        public override OutcomeScenarioData[] GetDefaultOutputs(TorveNor.Design.Flow.Flow f)
        {
            return new OutcomeScenarioData[]
            {
                new OutcomeScenarioData("Done", new DataDescription[]
                {
                    new DataDescription(typeof(DBFullTableInfo), "Tables"){ IsList = true },
                    new DataDescription(typeof(DBFullTableInfo), "Views")
                    {
                        IsList = true
                    },
                    new DataDescription(typeof(DBFullProcedureInfo), "Procedures")
                    {
                        IsList = true,
                    }
                }),
            };
        }

        public override string GetDescription()
        {
            return "ODBC Metadata flows are very special flows that allow you to connect to ODBC database types that are not built into Decisions by default. This flow type is very technical and allows you to specify the unique characteristics of a certain database type so that new database type becomes an option in the normal Database Integration wizards.";
        }
    }

    [DataContract]
    [ValidationRules]
    public class OdbcMetadataFlow:INotifyPropertyChanged
    {
        [PropertyClassification(0,"ODBC DB Type",new string[]{"ODBC DB Type"})]
        [OdbcMetadataFlowPicker(), EmptyStringRule()]
        public string FlowId
        {
            get { return _flowId; }
            set
            {
                // Assigning the current value again is a no-op and raises no event.
                if (_flowId != value)
                {
                    _flowId = value;
                    OnPropertyChanged("FlowId");
                }
            }
        }
        [WritableValue()]
        private string _flowId;

        public event PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string propertyName = null)
        {
            // A null or empty name returns early, so calling OnPropertyChanged() with no argument
            // raises nothing.
            if (string.IsNullOrEmpty(propertyName))
                return;

            // When there are no subscribers, no event arguments are created.
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
            }
        }
    }

    internal sealed class OdbcMetadataFlowPicker : ElementRegistrationPickerEditor
    {
        /// <summary>
        /// Passes Flow and Sync as the element types and the full type name of
        /// ODBCMetadataFlowBehavior to the base picker editor.
        /// </summary>
        public OdbcMetadataFlowPicker() : base(new ElementType[] { ElementType.Flow,ElementType.Sync },
                  typeof(ODBCMetadataFlowBehavior).FullName,"6beb60bf-922c-4cb6-8bb3-c1c9e716e1bf", false, "Pick Element", PickerActions.All)
        {
        }

        protected override string Title
        {
            get
            {
                return "Pick ODBC DB Type";
            }
        }
    }
}
