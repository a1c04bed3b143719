/*
 * Turns the ORM-mapped members of a type into ReportFieldData entries tied to a given table name.
 * Both overloads share the same mapping: members without ORMFieldAttribute are skipped, enums are
 * reported as strings, and the label comes from a property override name or else the column name.
 * The second overload also collects, in a caller-supplied list, the column names of date fields
 * that are to be kept out of translation.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TorveNor.Design.Properties;
using TorveNor.Data.ORMapper;
using TorveNor.Design.DataStructure;
using TorveNor.Utilities.Data;
using TorveNor.ServiceLayer.Utilities;
using TorveNor.Design.Properties.Attributes;
using TorveNor.Design.ConfigurationStorage.Attributes;

namespace TorveNor.Design.Report.Service.FilterFactory
{
    public static class ReportFieldsHelper
    {
        /// <summary>
        /// Gets the fields for a report.
        /// </summary>
        /// <param name="type">Type to access.</param>
        /// <param name="tableName">Name of the table to use.</param>
        /// <returns>Returns an array of ReportFieldData</returns>

        public static ReportFieldData[] GetReportFieldDataForTypeAndTable(Type type, string tableName)
        {
            List<ReportFieldData> fields = new List<ReportFieldData>();
            foreach (DataMemberAccessor accessor in DataUtilities.GetDataMemberAccessorsForClass(type, true, false))
            {
                ORMFieldAttribute fieldAttribute = ORMFieldAttribute.Of(accessor);

                if (fieldAttribute != null)
                {
                    PropertyClassificationAttribute propertyAttribute = PropertyClassificationAttribute.Of(accessor.Target);
                    String fieldName = fieldAttribute.GetFieldName(accessor);
                    // A PropertyClassificationAttribute always wins, even when its
                    // OverridePropertyName is empty.
                    String overrideName = propertyAttribute != null ? propertyAttribute.OverridePropertyName : fieldName;
                    Type retType = accessor.DataType;
                    //retType may never be null
                    if (accessor.DataType.IsEnum)
                        retType = typeof(string);
                    var fieldConverter = fieldAttribute.GetConverter(accessor);
                    // The mapped column name goes to the constructor, while the initializer, which
                    // runs after the constructor, sets FieldName to the CLR member name; the two
                    // differ whenever the ORM attribute renames the column.
                    fields.Add(new ReportFieldData(tableName, fieldName, StringUtils.CapitalizeString(overrideName, '_', " "), retType)
                    {
                        TypeOfFieldConverter = fieldConverter.GetType(), 
                        FieldName = accessor.Name,
                        FieldConverter = fieldConverter
                    });
                }
            }
            return fields.ToArray();
        }

        /// <summary>
        /// Gets the fields for a report.
        /// </summary>
        /// <param name="type">Type to access.</param>
        /// <param name="tableName">Name of the table to use.</param>
        /// <param name="excludedFieldsFromTranslate">Any fields that should be excluded from being translated</param>
        /// <returns>Returns an array of ReportFieldData</returns>
        public static ReportFieldData[] GetReportFieldDataForTypeAndTable(Type type, string tableName, ref List<string> excludedFieldsFromTranslate)
        {
            // A null list is replaced with a new one, and because the parameter is by ref the
            // caller gets it back; names are appended without checking whether they are already
            // present.
            if (excludedFieldsFromTranslate == null)
                excludedFieldsFromTranslate = new List<string>();

            List<ReportFieldData> fields = new List<ReportFieldData>();
            foreach (DataMemberAccessor accessor in DataUtilities.GetDataMemberAccessorsForClass(type, true, false))
            {
                ORMFieldAttribute fieldAttribute = ORMFieldAttribute.Of(accessor);

                if (fieldAttribute != null)
                {
                    PropertyClassificationAttribute propertyAttribute = PropertyClassificationAttribute.Of(accessor.Target);
                    String fieldName = fieldAttribute.GetFieldName(accessor);
                    String overrideName = propertyAttribute != null ? propertyAttribute.OverridePropertyName : fieldName;
                    Type retType = accessor.DataType;
                    //retType may never be null
                    if (accessor.DataType.IsEnum)
                        retType = typeof(string);
                    var fieldConverter = fieldAttribute.GetConverter(accessor);
                    // Field construction matches the first overload; only the exclusion
                    // bookkeeping below is added.
                    fields.Add(new ReportFieldData(tableName, fieldName, StringUtils.CapitalizeString(overrideName, '_', " "), retType)
                    {
                        TypeOfFieldConverter = fieldConverter.GetType(),
                        FieldName = accessor.Name,
                        FieldConverter = fieldConverter
                    });

                    // Members of the platform Date type are always excluded, and the recorded name
                    // is the mapped column name, not the member name.
                    if (accessor.DataType == typeof(Data.DataTypes.Date))
                    {
                        excludedFieldsFromTranslate.Add(fieldName);
                    }
                    //if it is not of type Date, check if the property targeted is a date of DateTime
                    else if (accessor.DataType == typeof(DateTime) || retType == typeof(DateTime?))
                    {
                        // DateTime and nullable DateTime members are excluded only when the
                        // property carries a DateEditorAttribute, looked up including inherited
                        // attributes; otherwise they are not added to the list.
                        object[] attrribs = accessor.Target.GetCustomAttributes(typeof(DateEditorAttribute), true);
                        if (attrribs != null && attrribs.Length > 0)
                        {
                            excludedFieldsFromTranslate.Add(fieldName);
                        }
                    }
                }
            }
            return fields.ToArray();
        }
    }
}
