/*
 * Defines a flow step that lets its base class fetch entities, then checks a configured list of
 * field names against the entity type and its optional extension type and builds column metadata
 * for them. Its outcome list changes with the chosen output type: the Done output is file data,
 * dynamic rows or a file reference. Changing the entity type resets the field list to the simple
 * properties of the entity and extension types. Each property setter raises a change notification
 * under its property's name, and the private fields marked as writable hold the settings stored
 * with the step.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Data.DataTypes;
using TorveNor.Data.ORMapper;
using TorveNor.Design.Flow.CoreSteps.DataBase;
using TorveNor.Design.Flow.Mapping;
using TorveNor.Utilities;
using TorveNor.Utilities.Data;
using TorveNor.Design.Properties;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.Flow.CoreSteps.CSV;
using TorveNor.Design.ConfigurationStorage.Attributes;
using TorveNor.Design.Flow.CoreSteps.StandardSteps;
using TorveNor.Design.Flow.StepImplementations;

namespace TorveNor.Design.Flow.CoreSteps
{
    [ShapeImageAndColorProvider(null, "flow step images|type_xls.svg")]
    [Writable]
    public class DatabaseToCSVStep : FetchEntitiesStep
    {
        [WritableValue]
        private bool outputFieldNames;

        [WritableValue]
        private CsvFileType dataFormat;

        [WritableValue]
        private CSVSeparator separator;

        [WritableValue]
        private string fieldNameLine;

        [WritableValue]
        private string[] fields;

        /// <summary>
        /// Decides which outcome shape OutcomeScenarios reports; any value other than FileData and
        /// DataRows falls through to the file-reference outcome.
        /// </summary>
        [WritableValue]
        private DatabaseToCSVOutputType outputType;

        #region Scenarios

        public override OutcomeScenarioData[] OutcomeScenarios
        {
            get
            {
                // Checked in order: FileData first, then DataRows, and anything else reaches the
                // FileReference outcome at the end.
                if (this.outputType == DatabaseToCSVOutputType.FileData)
                {
                    return new OutcomeScenarioData[] {  
                        new OutcomeScenarioData("Done", new DataDescription(typeof(FileData),"File")),
                    };
                }
                if (outputType == DatabaseToCSVOutputType.DataRows)
                {
                    // Only this outcome passes true as the third DataDescription argument,
                    // alongside the DynamicDataRow type.
                    return new OutcomeScenarioData[]
                    {
                        new OutcomeScenarioData("Done", new DataDescription(typeof(DynamicDataRow),"Rows", true)),
                    };
                }
               return new OutcomeScenarioData[] {  
                    new OutcomeScenarioData("Done", new DataDescription(typeof(TorveNor.ServiceLayer.Services.FileReference.FileReference),"File")),
                };
            }
        }
        #endregion

        #region Execution

        public override ResultData Run(StepStartData data)
        {
            // Stops before the base run, so no fetch happens for a step with no fields chosen.
            if (Fields.IsEmpty())
            {
                throw new LoggedException("Fields cannot be empty");
            }

            // The base run goes first so the fetch step's own logic has happened before the fields
            // are resolved.
            base.Run(data);

            QueryPreview output = new QueryPreview();

            List<ColumnInfo> columnInfoList = new List<ColumnInfo>();

            // Each field is looked up on the entity type first, and on the extension type only
            // when the entity has no such member. A field that exists only on the extension
            // resolves on the second lookup. A field on neither type aborts the whole run with the
            // field name in the message.
            foreach (string fieldName in this.Fields)
            {
                DataMemberAccessor accessor = DataUtilities.GetDataMemberAccessor(GetEntityType(), fieldName);
                if (accessor == null && GetExtensionType() != null)
                {
                    accessor = DataUtilities.GetDataMemberAccessor(GetExtensionType(), fieldName);
                }
                if (accessor == null)
                {
                    throw new LoggedException("Field not found " + fieldName);
                }
                // The column type is recorded as the accessor's full .NET type name, so a string
                // field yields System.String.
                ColumnInfo info = new ColumnInfo()
                {
                    ColumnName = fieldName,
                    FullTypeName = accessor.DataType.FullName
                };
                columnInfoList.Add(info);
            }
            // Columns keep the same order as Fields.
            output.Columns = columnInfoList.ToArray();

            return new ResultData("Done");
        }

        #endregion

        /// <summary>
        /// Rebuilds Fields from scratch whenever the entity type changes, discarding any earlier
        /// selection.
        /// </summary>
        protected override void OnTypeChanged()
        {
            base.OnTypeChanged();
            List<string> fieldNames = new List<string>();
            if (this.GetEntityType() != null)
            {
                DataMemberAccessor[] accessers = DataUtilities.GetDataMemberAccessorsForClass(this.GetEntityType());
                // Only simple-typed properties count, and members declared on BaseORMEntity itself
                // are left out.
                fieldNames.AddRange(accessers
                    .Where(d => d.IsProperty && d.DataType.IsSimpleType() && d.DeclaringType != typeof(BaseORMEntity))
                    .Select(d => d.Name));
            }
            if (this.GetExtensionType() != null)
            {
                DataMemberAccessor[] accessers = DataUtilities.GetDataMemberAccessorsForClass(this.GetExtensionType());
                // Extension properties whose name already came from the entity type are skipped,
                // so a shared name appears once, at the entity's position in the list.
                fieldNames.AddRange(accessers
                    .Where(d => d.IsProperty && d.DataType.IsSimpleType() && !fieldNames.Contains(d.Name) && d.DeclaringType != typeof(BaseORMEntity))
                    .Select(d => d.Name));
            }
            this.fields = fieldNames.ToArray();
            // Notifies directly because the backing field is assigned here instead of going
            // through the Fields setter.
            this.OnPropertyChange("Fields");
        }


        public DatabaseToCSVOutputType OutputType
        {
            get => outputType;
            set
            {
                outputType = value;
                this.OnPropertyChange("OutputType");
            }
        }

        public string FieldNameLine
        {
            get
            {
                return this.fieldNameLine;
            }
            set
            {
                this.fieldNameLine = value;
                this.OnPropertyChange("FieldNameLine");
            }
        }

        public string[] Fields
        {
            get
            {
                return this.fields;
            }
            set
            {
                this.fields = value;
                this.OnPropertyChange("Fields");
            }
        }

        public bool OutputFieldNames
        {
            get
            {
                return this.outputFieldNames;
            }
            set
            {
                this.outputFieldNames = value;
                this.OnPropertyChange("OutputFieldNames");
            }
        }

        public CsvFileType DataFormat
        {
            get
            {
                return this.dataFormat;
            }
            set
            {
                this.dataFormat = value;
                this.OnPropertyChange("DataFormat");
            }
        }

        /// <summary>
        /// The attribute ties the visibility of Delimiter to DataFormat compared with
        /// CsvFileType.Csv. The value is stored in the writable field named separator, while the
        /// change notification uses the name Delimiter.
        /// </summary>
        [PropertyHiddenByValue("DataFormat", CsvFileType.Csv, false)]
        public CSVSeparator Delimiter
        {
            get
            {
                return this.separator;
            }
            set
            {
                this.separator = value;
                this.OnPropertyChange("Delimiter");
            }
        }
    }
}
